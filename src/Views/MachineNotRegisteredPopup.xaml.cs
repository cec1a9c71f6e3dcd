using System;
using System.Windows;
using System.Windows.Input;
using H.NotifyIcon;
using AftermathClient.Views;
using System.Windows.Controls;

namespace AftermathClient.Views
{
    /// <summary>
    /// Interaction logic for MachineNotRegisteredPopup.xaml
    /// </summary>
    public partial class MachineNotRegisteredPopup : UserControl
    {
        /// <summary>
        /// Setup failures are swallowed, so the popup can appear without its message.
        /// </summary>
        public MachineNotRegisteredPopup(string message)
        {
            try
            {
                this.InitializeComponent();

                //http://stackoverflow.com/questions/10055401/deeply-bound-source-vs-binding-the-source-directly
                //http://www.hardcodet.net/wpf-notifyicon#quick-start-tutorial

                txtDesc.Text = message;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// close me down :)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // GetParentTaskbarIcon finds the icon only while this control is hosted in its
            // balloon. Anywhere else the result is null.
            TaskbarIcon taskbar = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbar.CloseBalloon();
        }

        private void btnConfigure_Click(object sender, RoutedEventArgs e)
        {
            // close this popup
            TaskbarIcon taskbar = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbar.CloseBalloon();

            // pass the flag to show the dashboard and zip us to the dash screen
            GlobalVariables.AftermathMain.ShowDashboard();
        }
    }
}
