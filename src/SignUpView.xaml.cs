/*
 * Sign-up panel shown inside the console window. Signing up opens the large console as a modal
 * dialog, and a true result applies settings and exits. Logging in instead swaps the console's
 * content for the login view.
 */
using System.Windows;
using System.Windows.Controls;

namespace AftermathClient
{
    /// <summary>
    /// Interaction logic for SignUpView.xaml
    /// </summary>
    public partial class SignUpView
    {
        private readonly Views.AftermathConsole _aftermathConsole;

        public SignUpView(Views.AftermathConsole aftermathConsole)
        {
            _aftermathConsole = aftermathConsole;
            InitializeComponent();
        }

        private void btnSignUpNow_Click(object sender, RoutedEventArgs e)
        {
           var registration = new Views.AftermathConsoleLarge(_aftermathConsole, true);
           registration.ShowDialog();

           // ShowDialog blocks, so DialogResult is read after the dialog closes; cancelling or
           // closing leaves the console open.
           if (registration.DialogResult == true)
           {
               _aftermathConsole.ApplyAndExit();
           }
        }

        private void btnLoginWithExisting_Click(object sender, RoutedEventArgs e)
        {
            _aftermathConsole.contentControl.Content = new LoginMain(_aftermathConsole, false);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _aftermathConsole.BringIntoView();
        }
    }
}
