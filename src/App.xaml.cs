using System.Windows;

namespace AftermathClient
{
    /// <summary>
    /// Interaction logic for App.xaml: the client lives in the tray, so it runs until Exit is chosen
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            GlobalVariables.AftermathMain = new AftermathMain();
            GlobalVariables.AftermathMain.InitialLoad();
        }
    }
}
