/*
 * Displays the client version, the Windows account name and, when a user is logged on, that user's
 * name and remaining time, all read once when the window is built. It also exposes a Child
 * dependency property of type User2.
 */
using System;
using System.Windows;
using AftermathClient.Business;
using AftermathClient.HelperClasses;

namespace AftermathClient
{
    public partial class AboutWindow : Window
    {
        // Using a DependencyProperty as the backing store for Child. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ChildProperty =
            DependencyProperty.Register("Child", typeof(User2), typeof(AboutWindow));

        public AboutWindow()
        {
            this.InitializeComponent();

            // insert code to set up window.
            lblVersion.Content = "1.3.0.1";
            lblWindowsUser.Content = Environment.UserName;

            // With no logged-on user, the name and time labels are left unchanged.
            if (GlobalVariables.CurrentLoggedOnUser != null)
            {
                lblAftermathUser.Content = GlobalVariables.CurrentLoggedOnUser.Name;
                lblTimeRemaining.Content = GlobalVariables.UserTime.ToString();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public User2 Child
        {
            // If Child was never set, this returns null, because the property is registered
            // without metadata.
            get { return (User2)this.GetValue(ChildProperty); }
            set { this.SetValue(ChildProperty, value); }
        }
    }
}
