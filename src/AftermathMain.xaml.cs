/*
 * Runs the client from the tray. The constructor creates the tray icon and gives a PCProxyLib
 * DataController a Redirector. InitialLoad then fills the shared GlobalVariables in order: server
 * details and machine facts, the subscriber (from a fresh login, which is written to the config
 * file, or else read from that file), the subscriber's children from the service, and finally the
 * child matched to this Windows account. Each step that fails opens the console or shows a balloon
 * and returns without doing the later steps.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using AftermathClient.Business;
using AftermathClient.HelperClasses;
using AftermathClient.Views;

namespace AftermathClient
{
    /// <summary>
    /// Interaction logic for AftermathMain.xaml: the hidden main window that holds the tray icon, loads
    /// the subscriber's data and starts the filtering
    /// </summary>
    public partial class AftermathMain : Window
    {
        private readonly PCProxyLib.DataController _dataController;

        public AftermathMain()
        {
            InitializeComponent();
            // The icon is created in the constructor so that the balloons InitialLoad may show
            // have an icon to attach to.
            taskBarControl.ForceCreate(false);

            // the redirect driver calls the Redirector for every web request
            _dataController = new PCProxyLib.DataController();
            _dataController.ParentalControl = new Redirector(_dataController);
        }

        /// <summary>
        /// Reads the subscriber, loads its children and finds the child of this Windows account.
        /// </summary>
        public void InitialLoad()
        {
            CommonRoutines.SetupServerDetails();
            GlobalVariables.UserOperatingSystem = Environment.OSVersion.ToString();
            GlobalVariables.UserMachineId = CommonRoutines.GetMachineGuid();

            // a login or sign-up has just happened: remember it for the next start
            if (GlobalVariables.SubscriberInfo != null)
            {
                CommonRoutines.CreateCommonApplicationDataConfigFile();
            }
            else
            {
                GlobalVariables.SubscriberInfo = CommonRoutines.GetConfigData();
            }

            // Neither a fresh login nor the config file gave a subscriber, so the console opened
            // with true is shown and nothing is fetched.
            if (GlobalVariables.SubscriberInfo == null)
            {
                new AftermathConsole(true).Show();
                return;
            }

            // This call depends on the step above, because DataAccess takes its token from
            // SubscriberInfo. It returns null when the service does not answer OK, and the balloon
            // then stays 10000 ms (10 s).
            GlobalVariables.SubscriberRoot = DataAccess.GetSubsciberUserData();
            if (GlobalVariables.SubscriberRoot == null)
            {
                taskBarControl.ShowCustomBalloon(new AftermathAPIErrorPopup(), PopupAnimation.Slide, 10000);
                return;
            }

            User user = CommonRoutines.MatchLoggedInUser();
            // CurrentLoggedOnUser is cleared so that a value set by an earlier InitialLoad call
            // does not stay behind. The balloon lasts 30 s.
            if (user == null)
            {
                GlobalVariables.CurrentLoggedOnUser = null;
                taskBarControl.ShowCustomBalloon(new MachineNotRegisteredPopup("This Windows account is not registered with Aftermath. Choose Configure to link it to one of your children."), PopupAnimation.Slide, 30000);
                return;
            }

            // This is the only place where InitialLoad gives CurrentLoggedOnUser a value. It joins
            // the matched child's name, id and restricted sites with the subscriber's token and
            // the Windows user name.
            GlobalVariables.CurrentLoggedOnUser = new LoggedOnUser { Name = user.user.FirstName, AftermathUserId = user.user.id, Token = GlobalVariables.SubscriberInfo.Token, Blacklist = user.blacklist, WindowsUserName = Environment.UserName };
        }

        public void ShowPopup(int timeout, string message, bool showTime)
        {
            taskBarControl.ShowCustomBalloon(new AftermathPopup(message, showTime), PopupAnimation.Slide, timeout);
        }

        public void ShowDashboard()
        {
            new AftermathConsole(false).Show();
        }

        private void taskBarControl_TrayLeftMouseUp(object sender, RoutedEventArgs e)
        {
            CommonRoutines.ShowTime();
        }

        private void mnuDashboard_Click(object sender, RoutedEventArgs e)
        {
            ShowDashboard();
        }

        private void mnuAbout_Click(object sender, RoutedEventArgs e)
        {
            new AboutWindow().Show();
        }

        private void mnuExit_Click(object sender, RoutedEventArgs e)
        {
            // Disposing the icon before Shutdown takes it out of the notification area before the
            // application ends.
            taskBarControl.Dispose();
            Application.Current.Shutdown();
        }
    }
}
