/*
 * Hosts an embedded FastSpring store in a browser control during registration. The constructor
 * builds store parameters from the subscriber's details and wires the controller's page, store and
 * order events. It then attaches the browser and starts loading, so the handlers exist before any
 * page arrives. Receiving an order or skipping payment hides the browser and moves the owning
 * Registration window to its completion tab, showing its logo, image grid and border.
 */
using System.Windows.Controls;
using AftermathClient.Business;
using FsprgEmbeddedStore;
using FsprgEmbeddedStore.Model;

namespace AftermathClient
{
    /// <summary>
    /// Interaction logic for FastSpringView.xaml
    /// </summary>
    public partial class FastSpringView
    {
        /// <summary>
        /// Parent window whose tab and layout elements this view changes when the purchase finishes
        /// or is skipped.
        /// </summary>
        private readonly Registration _registration;
        private StoreParameters _parameters;
        private Controller _controller;
        /// <summary>
        /// Set by DidReceiveOrder and reset to null whenever the store loads again.
        /// </summary>
        private Order _receivedOrder;

        public FastSpringView(Registration registration, NewSubscriber newSubscriber)
        {
            _registration = registration;
            InitializeComponent();

            // The subscriber id goes in as Referrer and the contact fields prefill checkout.
            // Language is the current culture's two-letter code, e.g. "en" for en-GB.
            _parameters = new StoreParameters { OrderProcessType = OrderProcessType.Detail, StoreId = "YOUR_STORE_ID", ProductId="YOUR_PRODUCT_ID", Mode = Mode.Active, Language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName, Referrer = newSubscriber.id, ContactFname = newSubscriber.FirstName, ContactLname = newSubscriber.Surname, ContactEmail = newSubscriber.Email, ContactPhone = newSubscriber.Tel };
            _controller = new Controller();
            _controller.DidLoadPage += DidLoadPage;
            _controller.DidLoadStore += DidLoadStore;
            _controller.DidReceiveOrder += DidReceiveOrder;
            _controller.WebView = webBrowser;
            // Starts hidden; DidLoadPage shows it once the browser history allows going back.
            btnBack.Visibility = System.Windows.Visibility.Hidden;
            DataContext = _controller;
            _controller.LoadWithParameters(_parameters);
        }

        private void DidLoadPage(object sender, DidLoadPageEventArgs e)
        {
            // The order-complete page is detected by host plus a substring match on the path, and
            // the browser is hidden there.
            if (e.Uri.Host == "sites.fastspring.com" && (e.Uri.LocalPath.IndexOf("/YOUR_STORE_ID/order/complete") >= 0))
            {
                webBrowser.Visibility = System.Windows.Visibility.Hidden;
            }

            if (_controller.WebView.CanGoBack)
            {
                btnBack.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                btnBack.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void DidLoadStore(object sender, DidLoadStoreEventArgs args)
        {
            _receivedOrder = null;

            // A fresh store load shows the browser again, undoing any earlier hide.
            webBrowser.Visibility = System.Windows.Visibility.Visible;
        }

        private void DidReceiveOrder(object sender, DidReceiveOrderEventArgs args)
        {
            webBrowser.Visibility = System.Windows.Visibility.Hidden;
            _registration.tabMain.SelectedItem = _registration.tabComplete;

            _registration.imgMainLogoBig.Visibility = System.Windows.Visibility.Visible;
            _registration.ImageGrid.Visibility = System.Windows.Visibility.Visible;
            _registration.TopBorder.Visibility = System.Windows.Visibility.Visible;
            _registration.TabGrid.SetValue(Grid.ColumnSpanProperty, 1);

            _receivedOrder = args.Order;
        }

        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_controller.WebView.CanGoBack)
            {
                _controller.WebView.GoBack();
            }
        }

        /// <summary>
        /// Applies the same layout changes as DidReceiveOrder but records no order, so
        /// _receivedOrder keeps its current value.
        /// </summary>
        private void btnSkipPayment_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            webBrowser.Visibility = System.Windows.Visibility.Hidden;
            _registration.imgMainLogoBig.Visibility = System.Windows.Visibility.Visible;
            _registration.ImageGrid.Visibility = System.Windows.Visibility.Visible;
            _registration.TopBorder.Visibility = System.Windows.Visibility.Visible;
            _registration.TabGrid.SetValue(Grid.ColumnSpanProperty, 1);
            _registration.tabMain.SelectedItem = _registration.tabComplete;
        }
    }
}
