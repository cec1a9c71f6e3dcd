// Stand-in for the payment store's embedded-store library. A billing service is not rebuilt here:
// the store page is replaced by a plain page saying that no payment can be taken, and no order is
// ever received, so every sign-up stays unpaid.
using System;
using System.Windows.Controls;
using FsprgEmbeddedStore.Model;

namespace FsprgEmbeddedStore
{
	public enum OrderProcessType
	{
		Detail,
		Instant
	}

	public enum Mode
	{
		Active,
		ActiveTest,
		Test
	}

	public class StoreParameters
	{
		public OrderProcessType OrderProcessType { get; set; }
		public string StoreId { get; set; }
		public string ProductId { get; set; }
		public Mode Mode { get; set; }
		public string Language { get; set; }
		public string Referrer { get; set; }
		public string ContactFname { get; set; }
		public string ContactLname { get; set; }
		public string ContactEmail { get; set; }
		public string ContactPhone { get; set; }
	}

	public class DidLoadPageEventArgs : EventArgs
	{
		public Uri Uri { get; set; }
	}

	public class DidLoadStoreEventArgs : EventArgs
	{
		public Uri Uri { get; set; }
	}

	public class DidReceiveOrderEventArgs : EventArgs
	{
		public Order Order { get; set; }
	}

	public class Controller
	{
		public WebBrowser WebView { get; set; }

		public event EventHandler<DidLoadPageEventArgs> DidLoadPage;
		public event EventHandler<DidLoadStoreEventArgs> DidLoadStore;
		public event EventHandler<DidReceiveOrderEventArgs> DidReceiveOrder;

		public void LoadWithParameters(StoreParameters parameters)
		{
			WebView.NavigateToString("<html><body><p>No payment can be taken here.</p></body></html>");
			var page = new Uri("about:blank");
			if (DidLoadStore != null)
			{
				DidLoadStore(this, new DidLoadStoreEventArgs { Uri = page });
			}
			if (DidLoadPage != null)
			{
				DidLoadPage(this, new DidLoadPageEventArgs { Uri = page });
			}
		}
	}
}

namespace FsprgEmbeddedStore.Model
{
	public class Order
	{
		public string Reference { get; set; }
	}
}
