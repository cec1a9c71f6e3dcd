/*
 * Hosts either the sign-up view or the login view in contentControl, chosen by the constructor
 * flag. ApplyAndExit closes the console and hands control to the main window, and ShowLoginScreen
 * swaps the login view in.
 */
using System.Windows;
using AftermathClient.Views;
using Aftermath.Controls;

namespace AftermathClient.Views
{
    /// <summary>
    /// Interaction logic for AftermathConsole.xaml
    /// </summary>
    public partial class AftermathConsole : Window
    {
        public AftermathConsole(bool launchSignUpView)
        {
            this.InitializeComponent();

            if (launchSignUpView)
            {
                this.contentControl.Content = new SignUpView(this);
            }
            else
            {
                this.contentControl.Content = new LoginMain(this, true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void ApplyAndExit()
        {
            this.contentControl.Content = null; // clear up any events

            this.Close();
            // This runs after Close, so the main window reloads once this console has closed.
            GlobalVariables.AftermathMain.InitialLoad();
        }

        public void ShowLoginScreen()
        {
            this.contentControl.Content = null;
            this.contentControl.Content = new LoginMain(this, false);
        }

        private void Window_Activated(object sender, System.EventArgs e)
        {
            // Setting Topmost on and then off brings the window to the front each time it is
            // activated, without keeping it above other windows.
            Topmost = true;
            Topmost = false;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
