using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using H.NotifyIcon;

namespace AftermathClient.Views
{
    /// <summary>
    /// Interaction logic for AftermathPopup.xaml: a balloon with a message and, when asked, the time
    /// the child has left
    /// </summary>
    public partial class AftermathPopup : UserControl
    {
        public AftermathPopup(string message, bool showTime)
        {
            InitializeComponent();

            txtMessage.Text = message;
            if (showTime)
            {
                txtTime.Text = GlobalVariables.UserTime.ToString();
            }
            else
            {
                txtTime.Visibility = Visibility.Collapsed;
            }
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TaskbarIcon taskbar = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbar.CloseBalloon();
        }
    }
}
