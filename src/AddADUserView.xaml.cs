/*
 * Dialog code-behind that creates a local Windows account on this machine through the WinNT
 * directory provider. The constructor loads the existing users once. On save, ValidateForm checks
 * the name and passwords against that list before the account is created. The account then gets
 * its password and description, is committed, and is added to the local Users group. Success
 * closes the dialog with DialogResult true; any exception is shown in the error panel instead.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AftermathClient.Business;
using AftermathClient.HelperClasses;
using AftermathClient.Properties;

namespace AftermathClient
{
    /// <summary>
    /// Interaction logic for AddADUserView.xaml
    /// </summary>
    public partial class AddADUserView
    {
        /// <summary>
        /// Snapshot taken once at construction, so accounts created after the dialog opens are not
        /// seen by the duplicate-name check.
        /// </summary>
        private List<ActiveDirectoryUser> _activeDirectoryList;

        public AddADUserView()
        {
            InitializeComponent();
            _activeDirectoryList = new List<ActiveDirectoryUser>(ActiveDirectoryUser.GetAllUsers());
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ValidateForm())
                {
                    using var machineEntry = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");
                    using var newUserEntry = machineEntry.Children.Add(txtFirstName.Text, "user");
                    newUserEntry.Invoke("SetPassword", new object[] { txtPassword.Password });
                    newUserEntry.Invoke("Put", new object[] { "Description", txtFirstName.Text + " created from Aftermath" });
                    // The account is saved here, before the group lookup, so the Add call below
                    // refers to a committed account.
                    newUserEntry.CommitChanges();

                    using DirectoryEntry localGroup = machineEntry.Children.Find("Users", "group");
                    // The null check skips the group step instead of failing the save.
                    if (localGroup != null)
                    {
                        localGroup.Invoke("Add", new object[] { newUserEntry.Path.ToString() });
                    }

                    DialogResult = true;
                    Close();
                }
            }
            catch (Exception ex)
            {
                CommonRoutines.DisplayHandledError(ref errorPanel, ex);
                // Access-denied errors are only shown to the user; every other exception is also
                // written to the error log.
                if (ex.GetType() != typeof(UnauthorizedAccessException))
                {
                    ErrorLogging.LogError(ex, "Add New Windows Standard Account");
                }
            }
        }

        private bool ValidateForm()
        {
            // The comparison is case-insensitive, so "Admin" matches an existing "admin". It runs
            // before the empty-name check.
            foreach (ActiveDirectoryUser user in _activeDirectoryList)
            {
                if (user.WindowsUserName.ToLower() == txtFirstName.Text.ToLower())
                {
                    lblErrorMessage.Text = "An account with this name already exists";
                    return false;
                }
            }

            if (string.IsNullOrEmpty(txtFirstName.Text))
            {
                lblErrorMessage.Text = "Name is required";
                return false;
            }

            // Together with the next check, this rejects a mismatch whenever either box has text.
            // When both boxes are empty the account is created with an empty password.
            if (!string.IsNullOrEmpty(txtPassword.Password) && txtPassword.Password != txtPasswordRetype.Password)
            {
                lblErrorMessage.Text = "Passwords do not match";
                return false;
            }

            if (!string.IsNullOrEmpty(txtPasswordRetype.Password) && txtPassword.Password != txtPasswordRetype.Password)
            {
                lblErrorMessage.Text = "Passwords do not match";
                return false;
            }

            lblErrorMessage.Text = "";
            return true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
