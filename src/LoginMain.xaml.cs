/*
 * Login screen hosted inside an AftermathConsole window. Login sends the trimmed credentials to
 * DataAccess and stores the reply in GlobalVariables.SubscriberInfo. On an OK status it opens
 * AftermathConsoleLarge modally, whose constructor closes the hosting console, and then calls
 * ApplyAndExit on that console. Depending on the caption chosen in the constructor, the back
 * button either opens the same large window in registration mode or swaps the console's content
 * for SignUpView.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AftermathClient.HelperClasses;
using AftermathClient.Views;
using FsprgEmbeddedStore;

namespace AftermathClient
{
    /// <summary>
    /// Interaction logic for LoginMain.xaml
    /// </summary>
    public partial class LoginMain : UserControl
    {
        private readonly AftermathConsole _aftermathConsole;

        public LoginMain(AftermathConsole aftermathConsole, bool launchSignUpView)
        {
            _aftermathConsole = aftermathConsole;
            InitializeComponent();

            if(GlobalVariables.InDevMode)
                lblDevMode.Visibility = Visibility.Visible;
            else
                lblDevMode.Visibility = Visibility.Hidden;

            lblMessage.Visibility = Visibility.Hidden;

            // Once a subscriber is already known, the back button is hidden, whatever its caption.
            if (GlobalVariables.SubscriberInfo != null)
                btnBack.Visibility = Visibility.Hidden;

            // btnBack_Click compares the caption against this exact text to choose the
            // registration path, so both literals must stay identical.
            if(launchSignUpView)
                btnBack.Content = "Sign up here";

            txtUsername.Focus();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            Login();
        }

        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                Login();
            }
        }

        private void Login()
        {
            try
            {
                var username = txtUsername.Text.Trim();
                // Leading and trailing whitespace is removed from the password as well as the
                // username before they are sent.
                var password = txtPassword.Password.Trim();

                Cursor = Cursors.Wait;
                GlobalVariables.SubscriberInfo = DataAccess.GetSubsciberInfo(username, password);

                // SubscriberInfo is assigned before this check, so a failed login leaves the
                // failed reply in the global; a null reply throws here and ends in the catch block
                // with the generic message.
                if (GlobalVariables.SubscriberInfo.StatusCode != HttpStatusCode.OK)
                {
                    lblMessage.Text = GlobalVariables.SubscriberInfo.ErrorMessage;
                    lblMessage.Visibility = Visibility.Visible;
                    Cursor = null;
                    return;
                }

                Cursor = null;

                // display up the subscriber edit window 
                var aftermathConsole = new AftermathConsoleLarge(_aftermathConsole, false);
                // ShowDialog blocks until the subscriber window closes, so ApplyAndExit runs only
                // afterwards.
                aftermathConsole.ShowDialog();

                //We now need to close the console that backs everything...
                _aftermathConsole.ApplyAndExit();
                
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Unknown login error. This has been logged by Aftermath";
                lblMessage.Visibility = Visibility.Visible;
                ErrorLogging.LogError(ex, "Login");
                Cursor = null;
            }
            finally
            {
                Cursor = null;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtUsername.Focus();
        }

        private void btnForgotPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shell execution hands the address to the system's default handler; any failure
                // to start it is ignored.
                Process.Start(new ProcessStartInfo(GlobalVariables.API_PASSWORD_PAGE) { UseShellExecute = true });
            }
            catch (Exception ex)
            {

            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (((string)btnBack.Content) == "Sign up here")
            {
                var aftermathConsole = new AftermathConsoleLarge(_aftermathConsole, true);
                aftermathConsole.ShowDialog();

                // Only a dialog that returned true, which the large window's ApplyAndExit sets,
                // finishes the console.
                if (aftermathConsole.DialogResult == true)
                {
                    _aftermathConsole.ApplyAndExit();
                }
            }
            else
            {
                _aftermathConsole.contentControl.Content = new SignUpView(_aftermathConsole);
            }
        }
    }
}
