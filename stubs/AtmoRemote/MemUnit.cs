// Stand-in for the chamber maker's CelsiusNet library: whether the chamber's remote control is on.
namespace CelsiusNet
{
    public enum MemUnit
    {
        OFFLINE,
        ONLINE
    }
}
