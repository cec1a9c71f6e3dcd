/*
 * Lists the combined accounts in lstSummary. Both buttons hand control back to the owning console:
 * Back returns to its subscriber data view and Finish calls ApplyAndExit.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using AftermathClient.Business;
using AftermathClient.Views;

namespace AftermathClient
{
    /// <summary>
    /// Interaction logic for ConfigurationSummaryView.xaml: each Windows account with the child it is
    /// linked to
    /// </summary>
    public partial class ConfigurationSummaryView : UserControl
    {
        private readonly AftermathConsoleLarge _aftermathConsole;

        public ConfigurationSummaryView(AftermathConsoleLarge aftermathConsole, ObservableCollection<AftermathCombinedUser> combinedUsers)
        {
            _aftermathConsole = aftermathConsole;
            InitializeComponent();
            // The collection itself becomes the source, so accounts added to it or removed from it
            // elsewhere show up in the list.
            lstSummary.ItemsSource = combinedUsers;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            _aftermathConsole.ShowSubscriberDataView();
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            _aftermathConsole.ApplyAndExit();
        }
    }
}
