/*
 * Shows every account from ActiveDirectoryUser paired with the service user, if any, whose machine
 * entry carries that account's Sid, and lets the user link, unlink or edit them. RefreshUsers is
 * the common step: it fetches subscriber data, stores it in GlobalVariables.SubscriberRoot and
 * rebuilds AftermathCombinedList, which the XAML binds to through DataContext. Each dialog or
 * delete that changes server data is followed by RefreshUsers. Adding an account through Control
 * Panel starts a 5-second timer that hands a count check to a BackgroundWorker, which sends any
 * refresh back to the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using AftermathClient.Business;
using AftermathClient.HelperClasses;
using AftermathClient.Views;
using RestSharp;

namespace AftermathClient {
    /// <summary>
    /// Interaction logic for SubsciberDataView.xaml
    /// </summary>
    public partial class SubsciberDataView : UserControl {

        /// <summary>
        /// Registered as a dependency property so that replacing the list notifies bound controls.
        /// </summary>
        public static readonly DependencyProperty AftermathCombinedListProperty =
            DependencyProperty.Register("AftermathCombinedList",
            typeof (ObservableCollection<AftermathCombinedUser>),
            typeof (SubsciberDataView));

        public ObservableCollection<AftermathCombinedUser> AftermathCombinedList {
            get { return (ObservableCollection<AftermathCombinedUser>) GetValue(AftermathCombinedListProperty); }

            set { SetValue(AftermathCombinedListProperty, value); }
        }

        private readonly AftermathConsoleLarge _aftermathConsole;
        /// <summary>
        /// Starts empty so the matching loop in RefreshUsers has a list even when the first fetch
        /// returns null.
        /// </summary>
        private List<User> _aftermathUserList = new List<User>();
        private List<ActiveDirectoryUser> _activeDirectoryUserList;
        private BackgroundWorker _backgroundWorker;

        /// <summary>
        /// Created only on the Control Panel path, and each such click disposes and replaces it.
        /// </summary>
        private Timer _timer;

        public SubsciberDataView(AftermathConsoleLarge aftermathConsole) {
            InitializeComponent();
            _aftermathConsole = aftermathConsole;
            // Accounts are loaded before RefreshUsers, which reads this list's count and entries.
            _activeDirectoryUserList = new List<ActiveDirectoryUser>(ActiveDirectoryUser.GetAllUsers());
            RefreshUsers();
            // Only DoWork is attached, so the worker reports nothing back and any UI update goes
            // through the dispatcher.
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
            DataContext = this;
        }

        /// <summary>
        /// Runs only when the parameter's type is exactly AftermathCombinedUser. A confirmed link
        /// dialog triggers a refresh from the service, while a cancelled one resets IsLinked so the
        /// row shows unlinked again.
        /// </summary>
        private void chkLink_Checked(object sender, RoutedEventArgs e) {
            if (((ButtonBase) sender).CommandParameter.GetType() == typeof (AftermathCombinedUser)) {
                var au = (AftermathCombinedUser) ((ButtonBase) sender).CommandParameter;
                var addLinkView = new AddLinkView(au);
                addLinkView.ShowDialog();
                if (addLinkView.DialogResult == true) {
                    savingPanel.DisplayControl();
                    RefreshUsers();
                } else {
                    au.IsLinked = false;
                }
            }
        }

        private void RefreshUsers() {
            GlobalVariables.SubscriberRoot = DataAccess.GetSubsciberUserData();
            // If the service returns nothing, the previous server list is kept; on the first call
            // that list is empty.
            if (GlobalVariables.SubscriberRoot != null) {
                // Copied into a new list, so the matching below works on this snapshot of the
                // service users.
                _aftermathUserList = new List<User>(GlobalVariables.SubscriberRoot.users);
            }
            // The single-account panel shows only for exactly one account; zero accounts, or two
            // or more, hide it.
            if (_activeDirectoryUserList.Count == 1) {
                stkOneUser.Visibility = Visibility.Visible;
            } else {
                stkOneUser.Visibility = Visibility.Hidden;
            }
            // A new collection replaces the old one rather than clearing it, so rows from the
            // previous pass never survive.
            AftermathCombinedList = null;
            AftermathCombinedList = new ObservableCollection<AftermathCombinedUser>();
            foreach (var adUser in _activeDirectoryUserList) {
                var combinedUser = new AftermathCombinedUser();
                combinedUser.ADUser = adUser;
                // The break leaves only the machine loop, so later service users are still scanned
                // and the last match wins: if users A and B both have a machine with Sid S1, the
                // row for S1 ends up linked to B.
                foreach (var aftUser in _aftermathUserList) {
                    foreach (var machine in aftUser.machines) {
                        if (machine.MachineUserID == adUser.Sid) {
                            // This machine id is what chkLink_Unchecked later sends to
                            // DeleteMachine.
                            combinedUser.AlreadyRegisteredUserRestricionId = machine.id;
                            combinedUser.AftermathUser = aftUser;
                            combinedUser.IsLinked = true;
                            break;
                        }
                    }
                }
                AftermathCombinedList.Add(combinedUser);
            }
        }

        private void btnSaveExit_Click(object sender, RoutedEventArgs e) {
            // The summary view receives the live collection, not a copy.
            _aftermathConsole.contentControl.Content = new ConfigurationSummaryView(_aftermathConsole, AftermathCombinedList);
        }

        /// <summary>
        /// A row with no stored machine id has nothing registered on the service, so unchecking it
        /// makes no call.
        /// </summary>
        private void chkLink_Unchecked(object sender, RoutedEventArgs e) {
            if (((ButtonBase) sender).CommandParameter.GetType() == typeof (AftermathCombinedUser)) {
                var cUser = (AftermathCombinedUser) ((ButtonBase) sender).CommandParameter;
                if (cUser.AlreadyRegisteredUserRestricionId == null) {
                    return;
                }
                IRestResponse response = DataAccess.DeleteMachine(cUser.AlreadyRegisteredUserRestricionId);
                // When CheckAPIResponse returns false, the local row is left as is and the list is
                // rebuilt from the service, so it again shows whatever link still exists there.
                // Otherwise the row is cleared first and then rebuilt.
                if (CommonRoutines.CheckAPIResponse(response, ref errorPanel) == false) {
                    RefreshUsers();
                } else {
                    cUser.IsLinked = false;
                    cUser.AftermathUser = null;
                    savingPanel.DisplayControl();
                    RefreshUsers();
                }
            }
        }

        private void btnEditBlcklist_Click(object sender, RoutedEventArgs e) {
            try {
                if (((ButtonBase) sender).CommandParameter.GetType() == typeof (AftermathCombinedUser)) {
                    var au = (AftermathCombinedUser) ((ButtonBase) sender).CommandParameter;
                    var addEditList = new AddEditBlackListsView(au.AftermathUser);
                    addEditList.ShowDialog();
                    // A refresh happens only when the dialog is confirmed and reports changes; an
                    // unchanged or cancelled edit keeps the current list.
                    if (addEditList.DialogResult == true && addEditList.IsDirty) {
                        savingPanel.DisplayControl();
                        RefreshUsers();
                    }
                }
            } catch (Exception) {
                // Any exception from opening or handling the dialog ends here with a generic
                // message.
                CommonRoutines.DisplayUnhandledError(ref errorPanel, "Unknown error", "This has been logged by Aftermath");
            }
        }

        private void btnAddWindowsAccount_Click(object sender, RoutedEventArgs e) {
            // Control Panel runs as a separate process, so the view cannot learn when an account
            // is added and polls instead. On the other path, the in-app dialog reports success
            // directly.
            if (CommonRoutines.IsWinVistaOrHigher() && CommonRoutines.IsUacEnabled()) {
                //User Account Control (UAC) is on;
                Process.Start("control.exe", "nusrmgr.cpl");
                // Disposing the old timer keeps repeated clicks from leaving several timers
                // polling at once.
                if (_timer != null) {
                    _timer.Dispose();
                }
                _timer = new Timer();
                // The interval is in milliseconds, so this is a check every 5 seconds.
                _timer.Interval = 5000;
                _timer.Elapsed += new ElapsedEventHandler(_timer_Elapsed);
                _timer.Start();
            } else {
                var aDView = new AddADUserView();
                aDView.ShowDialog();
                if (aDView.DialogResult == true) {
                    RefreshAfterADUserAdded();
                }
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, and a check that is still
        /// running is not started twice.
        /// </summary>
        void _timer_Elapsed(object sender, ElapsedEventArgs e) {
            if (_backgroundWorker.IsBusy == false) {
                _backgroundWorker.RunWorkerAsync();
            }
        }

        void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
            // Only the count is compared: with 3 loaded accounts and a count of 4 the list is
            // reloaded, but removing one account and adding another leaves 3 and goes unnoticed.
            int adCount = ActiveDirectoryUser.GetUserCount();
            if (_activeDirectoryUserList.Count != adCount) {
                // The refresh touches UI elements and a dependency property, so it must run on the
                // dispatcher thread, not on the worker.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (EventHandler) delegate(object source, EventArgs args) {
                                                                                  RefreshAfterADUserAdded();
                                                                          }, null, null);
            }
        }

        /// <summary>
        /// Reloads accounts before rebuilding, so rows appear for accounts added since the view was
        /// built.
        /// </summary>
        public void RefreshAfterADUserAdded() {
            _activeDirectoryUserList = new List<ActiveDirectoryUser>(ActiveDirectoryUser.GetAllUsers());
            RefreshUsers();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            // Stopping on unload ends polling; the timer is kept and is disposed on the next
            // Control Panel click.
            if (_timer != null) {
                _timer.Stop();
            }
        }

        /// <summary>
        /// UseShellExecute lets the address open through the shell's default handler rather than
        /// being run as an executable path.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e) {
            // Opens help docs
            Process.Start(new ProcessStartInfo("http://" + GlobalVariables.API_DOMAIN + "/help") { UseShellExecute = true });
        }
    }
}
