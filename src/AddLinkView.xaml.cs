/*
 * A dialog that links a Windows account, taken from the selected combined user, to a child. The
 * child is either an existing one from the subscriber's users or a newly created one. Linking an
 * existing child creates or updates a machine record, depending on whether the account already has
 * a restriction id. Creating a child makes three API calls in order: the child, its machine and a
 * default blacklist, the last two using the id the first returns. Any failed step stops the
 * sequence and keeps the dialog open; success closes it with DialogResult true.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AftermathClient.Business;
using AftermathClient.HelperClasses;
using RestSharp;

namespace AftermathClient
{
	public partial class AddLinkView
	{
		public static readonly DependencyProperty
			ChildProperty = DependencyProperty.Register(
				"Child",
				typeof (User2),
				typeof (AddLinkView));

		public static readonly DependencyProperty
			AftermathChildListProperty = DependencyProperty.Register(
				"AftermathChildList",
				typeof (ObservableCollection<User>),
				typeof (AddLinkView));

		/// <summary>
		/// Holds the ADUser being linked and the restriction id that chooses between posting a new
		/// machine and updating an existing one.
		/// </summary>
		private readonly AftermathCombinedUser _selectedCombinedUser;
		public User2 Child
		{
			get { return (User2) GetValue(ChildProperty); }
			set { SetValue(ChildProperty, value); }
		}
		public ObservableCollection<User> AftermathChildList
		{
			get { return (ObservableCollection<User>) GetValue(AftermathChildListProperty); }
			set { SetValue(AftermathChildListProperty, value); }
		}

		// ===========================================================
		// Constructors
		// ===========================================================

		public AddLinkView(AftermathCombinedUser selectedCombinedUser)
		{
			_selectedCombinedUser = selectedCombinedUser;
			// Ordered by first name, so users "Zoe" and "Adam" are listed as Adam, then Zoe.
			AftermathChildList = new ObservableCollection<User>(from a in GlobalVariables.SubscriberRoot.users
				orderby a.user.FirstName
				select a);
			Child = new User2();
			InitializeComponent();
			// With no children, the "no children" panel shows and the select button is hidden,
			// leaving only create-new.
			stkNoChildren.Visibility = AftermathChildList.Count == 0 ? Visibility.Visible : Visibility.Hidden;
			if (AftermathChildList.Count == 0)
			{
				btnSelectOne.Visibility = Visibility.Hidden;
			}

			// Prefills the new child's first name with the Windows account name, which the user
			// can then change.
			Child.FirstName = _selectedCombinedUser.ADUser.WindowsUserName;
			lblHeader.Content = "Which one of your children uses computer account '" + selectedCombinedUser.ADUser.WindowsUserName + "'";
			ClearSelection();
			DataContext = this;
		}

		// ===========================================================
		// Private methods
		// ===========================================================

		private void btnSelectOne_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				User selectedUser = null;
				// A selected list item wins; otherwise the first child with IsChecked set is used,
				// and if neither exists the click does nothing.
				if (lstUsers.SelectedItem == null)
				{
					foreach (var child in AftermathChildList)
					{
						if (child.IsChecked)
						{
							selectedUser = child;
							break;
						}
					}
				}
				else
				{
					if (lstUsers.SelectedItem.GetType() != typeof(User))
					{
						return;
					}
					selectedUser = (User)lstUsers.SelectedItem;
				}

				if (selectedUser == null)
				{
					return;
				}

				IRestResponse response;
						
				// A null or empty id means the account has no machine yet, so one is posted under
				// the chosen child's id; otherwise the existing machine is updated.
				if (string.IsNullOrEmpty(_selectedCombinedUser.AlreadyRegisteredUserRestricionId))
				{
					response = DataAccess.PostNewMachine(selectedUser.user.id, _selectedCombinedUser.ADUser);
					if (!CommonRoutines.CheckAPIResponse(response, ref errorPanel))
					{
						return;
					}
				}
				else
				{
					response = DataAccess.PutMachine(selectedUser, _selectedCombinedUser);
					if (!CommonRoutines.CheckAPIResponse(response, ref errorPanel))
					{
						return;
					}
				}
				DialogResult = true;
				Close();
			}
			catch (Exception x)
			{
				ErrorLogging.LogError(x, "Link To Existing Child");
				CommonRoutines.DisplayUnhandledError(ref errorPanel, "Save error", "Unknown save error. This has been logged by Aftermath");
			}
		}

		private void btnAddChild_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// If neither radio is checked, Gender keeps its current value, and an empty value
				// fails the check below.
				if (rdoMale.IsChecked == true)
				{
					Child.Gender = "M";
				}
				else if (rdoFemale.IsChecked == true)
				{
					Child.Gender = "F";
				}

				// Checks stop at the first missing field, so only one message shows at a time.
				if (string.IsNullOrEmpty(Child.FirstName))
				{
					lblMessage.Text = "First Name is required";
					return;
				}
				if (string.IsNullOrEmpty(Child.YearOfBirth))
				{
					lblMessage.Text = "Year of birth is required";
					return;
				}
				if (string.IsNullOrEmpty(Child.Gender))
				{
					lblMessage.Text = "Gender is required";
					return;
				}

				lblMessage.Text = string.Empty;

				//
				// Try post the child
				//
				string customerId = null;
				// customerId starts null and is passed by ref so PostNewChildData can set it; the
				// machine and blacklist posts use it as the new child's id.
				var response = DataAccess.PostNewChildData(Child, ref customerId);
				if (!CommonRoutines.CheckAPIResponse(response,ref errorPanel))
				{
					return;
				}
				//
				// Create the 'machine' and link to our old windows computer name
				//
				var machineCreateResponse = DataAccess.PostNewMachine(customerId, _selectedCombinedUser.ADUser);
				// Returning here leaves the child already posted but without a machine or
				// blacklist.
				if (!CommonRoutines.CheckAPIResponse(machineCreateResponse,ref errorPanel))
				{
					return;
				}
							
				//
				// Lastly try post the new default blacklist
				//
				var blacklist = CommonRoutines.GetDefaultBlacklist();
						
				IRestResponse blacklistResponse = DataAccess.PostBlacklist(customerId, blacklist);
				if (!CommonRoutines.CheckAPIResponse(blacklistResponse,ref errorPanel))
				{
					return;
				}

				DialogResult = true;
				Close();
			}
			catch (Exception x)
			{
				ErrorLogging.LogError(x, "Add New Child");
				CommonRoutines.DisplayUnhandledError(ref errorPanel, "Save error", "Unknown save error. This has been logged by Aftermath");
			}
		}

		private void ClearSelection()
		{
			foreach (var child in AftermathChildList)
			{
				child.IsChecked = false;
			}
		}

		/// <summary>
		/// Focusing the create-new group clears every checkbox and dims the existing-children
		/// group, so a later select finds no checked child unless a list item is selected.
		/// </summary>
		private void grpCreateNew_GotFocus(object sender, RoutedEventArgs e)
		{
			ClearSelection();
			grpAftermathChildren.Opacity = 0.6;
			grpCreateNew.Opacity = 1.0;
			lblMessage.Text = string.Empty;
		}

		/// <summary>
		/// Only swaps the opacities and clears the message; checkboxes are left as they are.
		/// </summary>
		private void grpAftermathChildren_GotFocus(object sender, RoutedEventArgs e)
		{
			grpAftermathChildren.Opacity = 1.0;
			grpCreateNew.Opacity = 0.6;
			lblMessage.Text = string.Empty;
		}

		private void btnEditBlcklist_Click(object sender, RoutedEventArgs e)
		{
			if (((Button) sender).CommandParameter.GetType() == typeof(User))
			{
				var model = (User)((Button) sender).CommandParameter;
				var addEditBlackListsView = new AddEditBlackListsView(model);
				addEditBlackListsView.ShowDialog();
				// Refreshes only when the editor reports a save through a true DialogResult.
				if (addEditBlackListsView.DialogResult == true)
				{
					//
					// Refresh
					//
					RefreshUsers();
				}
			}
		}

		private void RefreshUsers()
		{
			// Reloads the subscriber data and replaces the global copy. If the result is null the
			// list is left as it was; otherwise the new list is not ordered by first name, unlike
			// the one built in the constructor.
			GlobalVariables.SubscriberRoot = DataAccess.GetSubsciberUserData();
			if (GlobalVariables.SubscriberRoot != null)
			{
				AftermathChildList = new ObservableCollection<User>(GlobalVariables.SubscriberRoot.users);
			}
		}

		private void lstUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			
		}
	}
}
