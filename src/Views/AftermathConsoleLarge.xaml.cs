/*
 * Large modal window that replaces the small console. Its constructor closes the console passed in
 * and shows either the registration view or the subscriber data view. ApplyAndExit clears the
 * content and sets DialogResult to true, which closes a window opened with ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.DirectoryServices;
using System.Security.Principal;

namespace AftermathClient.Views
{
    /// <summary>
    /// Interaction logic for AftermathConsoleLarge.xaml
    /// </summary>
    public partial class AftermathConsoleLarge : Window
    {
        public AftermathConsoleLarge(AftermathConsole aftermathConsole, bool isRegistration)
        {
            InitializeComponent();
            aftermathConsole.Close();

            if (isRegistration)
            {
                contentControl.Content = new Registration(this);
            }
            else
            {
                contentControl.Content = new SubsciberDataView(this);
            }
        }

        public void ApplyAndExit()
        {
            contentControl.Content = null;
            DialogResult = true;
        }

        public void ShowSubscriberDataView()
        {
            contentControl.Content = null;
            contentControl.Content = new SubsciberDataView(this);
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Switching Topmost on and off brings the window to the front on activation without
            // leaving it always on top.
            Topmost = true;
            Topmost = false;
        }
    }
}
