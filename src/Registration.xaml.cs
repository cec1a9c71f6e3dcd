/*
 * Collects a new subscriber's details, checks them and signs the subscriber up with the service.
 * It then switches to a payment tab that holds a FastSpringView built for that subscriber. When
 * sign-up succeeds, the returned id and token go into GlobalVariables.SubscriberInfo, and later
 * DataAccess calls take their token header from there. The link button skips this and goes to the
 * console's subscriber data view.
 */
using System.Net;
using System.Windows;
using System.Windows.Controls;
using AftermathClient.Business;
using AftermathClient.HelperClasses;
using AftermathClient.Views;

namespace AftermathClient
{
    /// <summary>
    /// Interaction logic for Registration.xaml: the new subscriber's details, payment, then the
    /// accounts are linked
    /// </summary>
    public partial class Registration : UserControl
    {
        private readonly AftermathConsoleLarge _aftermathConsole;

        public Registration(AftermathConsoleLarge aftermathConsole)
        {
            _aftermathConsole = aftermathConsole;
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Every field is trimmed, the password included, so a value made only of spaces counts
            // as missing.
            NewSubscriber newSubscriber = new NewSubscriber { FirstName = txtFirstName.Text.Trim(), Surname = txtSurname.Text.Trim(), Email = txtEmail.Text.Trim(), Password = txtPassword.Password.Trim(), Tel = txtTel.Text.Trim() };

            // only the first missing or wrong field is reported
            if (string.IsNullOrEmpty(newSubscriber.FirstName))
            {
                lblMessage.Text = "First name is required";
                return;
            }
            if (string.IsNullOrEmpty(newSubscriber.Surname))
            {
                lblMessage.Text = "Surname is required";
                return;
            }
            if (!CommonRoutines.CheckEmail(newSubscriber.Email))
            {
                lblMessage.Text = "Email format is not valid";
                return;
            }
            if (string.IsNullOrEmpty(newSubscriber.Password))
            {
                lblMessage.Text = "Password is required";
                return;
            }
            if (string.IsNullOrEmpty(newSubscriber.Tel))
            {
                lblMessage.Text = "Phone is required";
                return;
            }
            lblMessage.Text = string.Empty;

            // This is reached only when every check passed. On a status other than OK, the panel
            // shows the service's reply, or the transport error when the reply was empty, and the
            // form stays as it is.
            SubscriberInfo info = DataAccess.PostNewSubscriber(newSubscriber);
            if (info.StatusCode != HttpStatusCode.OK)
            {
                CommonRoutines.DisplayHandledError(ref errorPanel, "Error saving", info.ErrorMessage);
                return;
            }
            // SubscriberInfo is stored before the payment view is built because the token it holds
            // is what later service calls send.
            GlobalVariables.SubscriberInfo = info;
            newSubscriber.id = info.SubsrciberId;

            // the store fills the whole window until the order completes or payment is skipped
            imgMainLogoBig.Visibility = Visibility.Hidden;
            ImageGrid.Visibility = Visibility.Hidden;
            TopBorder.Visibility = Visibility.Hidden;
            // With the logo, the image column and the top border hidden, the tabs span both grid
            // columns.
            TabGrid.SetValue(Grid.ColumnSpanProperty, 2);
            tabPayment.Content = new FastSpringView(this, newSubscriber);
            tabMain.SelectedItem = tabPayment;
        }

        private void btnLinkAccounts_Click(object sender, RoutedEventArgs e)
        {
            _aftermathConsole.ShowSubscriberDataView();
        }
    }
}
