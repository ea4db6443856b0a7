// Stand-in for the chamber maker's AtmoRemote library: one status line of the chamber.
namespace AtmoRemote
{
    public class StatusMessage
    {
        public string Message { get; set; }
    }
}
