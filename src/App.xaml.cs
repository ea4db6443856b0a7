using System.Windows;

namespace AtmoRemoteSample
{
    public partial class App : Application
    {
    }
}
