/*
 * A dialog for viewing and editing the list of blocked domains for one user. The constructor
 * copies that user's blacklist into the bound Blacklist collection. The add and delete handlers
 * change only that collection and set IsDirty. Save posts the whole list once, and only when
 * IsDirty is set. On success the dialog closes with DialogResult true; a failed call keeps it
 * open.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AftermathClient.Business;
using AftermathClient.HelperClasses;

namespace AftermathClient
{
	public partial class AddEditBlackListsView
	{
		/// <summary>
		/// These dependency properties let the XAML, bound through DataContext, read these values
		/// and get change notifications.
		/// </summary>
		public static readonly DependencyProperty
			ChildProperty = DependencyProperty.Register(
				"Child",
				typeof (User2),
				typeof (AddEditBlackListsView));

		public static readonly DependencyProperty
			BlacklistProperty = DependencyProperty.Register(
				"Blacklist",
				typeof (ObservableCollection<Blacklist>),
				typeof (AddEditBlackListsView));

		public static readonly DependencyProperty
			IsURLValidProperty = DependencyProperty.Register(
				"IsURLValid",
				typeof (bool),
				typeof (AddEditBlackListsView));

		public static readonly DependencyProperty
			IsURLBoxEmptyProperty = DependencyProperty.Register(
				"IsURLBoxEmpty",
				typeof(bool),
				typeof (AddEditBlackListsView));

		/// <summary>
		/// The edited user; its user.id keys the post and its user.FirstName fills both headers.
		/// </summary>
		private readonly User _selectedAftermathUser;

		/// <summary>
		/// When false, Save makes no API call and simply closes with success.
		/// </summary>
		public bool IsDirty { get; set; }

		public User2 Child
		{
			get { return (User2) GetValue(ChildProperty); }
			set { SetValue(ChildProperty, value); }
		}

		public ObservableCollection<Blacklist> Blacklist
		{
			get { return (ObservableCollection<Blacklist>) GetValue(BlacklistProperty); }
			set { SetValue(BlacklistProperty, value); }
		}

		public bool IsURLValid
		{
			get { return  (bool) GetValue(IsURLValidProperty);}
			set { SetValue(IsURLValidProperty, value); }
		}

		public bool IsURLBoxEmpty
		{
			get { return (bool) GetValue(IsURLBoxEmptyProperty);}
			set { SetValue(IsURLBoxEmptyProperty, value); }
		}
		// ===========================================================
		// Constructors
		// ===========================================================

		public AddEditBlackListsView(User selectedAftermathUser)
		{
			_selectedAftermathUser = selectedAftermathUser;
			IsURLBoxEmpty = true;
			// Gives bindings an empty collection while InitializeComponent runs; the real entries
			// are filled in afterwards.
			Blacklist = new ObservableCollection<Blacklist>();

			Child = new User2();
			InitializeComponent();

			// Builds a new collection from the user's entries, so adds and removes stay local
			// until Save posts them.
			Blacklist = new ObservableCollection<Blacklist> (selectedAftermathUser.blacklist);
			lblHeader.Content = "Restrictions for '" + _selectedAftermathUser.user.FirstName + "'";
			grpBlacklist.Header = "Aftermath is limiting these websites for '"+ _selectedAftermathUser.user.FirstName+"'";
			IsURLValid = true;
			DataContext = this;
		}

		// ===========================================================
		// Private methods
		// ===========================================================

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{	
			try
			{
				if (IsDirty)
				{
					// Sends the full current list for this user's id, not just the changes.
					var response = DataAccess.PostBlacklist(_selectedAftermathUser.user.id, Blacklist.ToList());
					// A false result returns early, leaving the dialog open so the user can retry.
					if (!CommonRoutines.CheckAPIResponse(response, ref errorPanel))
					{
						return;
					}
				}
				// A true result tells the opener that the blacklist was saved.
				DialogResult = true;
				Close();
			}
			catch (Exception x)
			{
				// Exceptions are logged and shown in errorPanel instead of propagating, and the
				// dialog stays open.
				ErrorLogging.LogError(x, "Save Blacklist");
				CommonRoutines.DisplayUnhandledError(ref errorPanel,"Save error", "Unknown save error. This has been logged by Aftermath");
			}
		}

		private void txtUrl_TextChanged(object sender, TextChangedEventArgs e)
		{
		}

		private void btnAddUrl_Click(object sender, RoutedEventArgs e)
		{
			var url = txtUrl.Text;
			// Checks run in order: empty text is ignored silently, then a missing dot fails, then
			// the format check; for example "facebook" stops at the dot check.
			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			if (!url.Contains("."))
			{
				lblError.Content = "Domain name must contain a '.'";
				IsURLValid = false;
				return;
			}

			if (!CommonRoutines.IsValidDomainName(url))
			{
				IsURLValid = false;
				lblError.Content = "Domain Name is in the incorrect format. Eg 'facebook.com'";
				return;
			}

			IsURLValid = true;
			lblError.Content = "Domain Name is in the incorrect format. Eg 'facebook.com'";

			
			if (Blacklist == null)
			{
				Blacklist = new ObservableCollection<Blacklist>();
			}

			// No duplicate check is made, so the same domain can be added twice.
			Blacklist.Add(new Blacklist(url));
			txtUrl.Text = string.Empty;
			IsDirty = true;
			IsURLValid = true;
		}

		private void btnDeleteURL_Click(object sender, RoutedEventArgs e)
		{
			IsDirty = true;
			// The exact type comparison means only a plain Button whose CommandParameter is a
			// Blacklist entry removes anything.
			if (sender.GetType() != typeof(Button))
			{
				return;
			}
			if (((Button) sender).CommandParameter == null)
			{
				return;
			}

			if (((Button) sender).CommandParameter.GetType() == typeof (Blacklist))
			{
				var model = (Blacklist)((Button) sender).CommandParameter;
				Blacklist.Remove(model);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			txtUrl.Focus();
		}
	}
}
