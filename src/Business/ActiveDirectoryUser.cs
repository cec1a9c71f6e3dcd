/*
 * Builds the list of local Windows accounts that the client shows as user tiles. GetAllUsers lists
 * account names with NetUserEnum and keeps those whose NetUserGetInfo privilege level is user or
 * administrator. It resolves each SID through NTAccount and loads a tile picture through a chain
 * of fallbacks that ends in the bundled Windows icon. Every user built in one call shares the
 * machine GUID read once at the start. GetAllUsers_OLD takes a WMI route instead, keeping accounts
 * whose Status is OK and that belong to the local Users or Administrators group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Management;
using AftermathClient.HelperClasses;
using System.Drawing.Imaging;

namespace AftermathClient.Business
{
    public class ActiveDirectoryUser : INotifyPropertyChanged
    {
        #region Properties
        public string WindowsUserName { get; set; }
        public string Sid { get; set; }
        public string MachineGuid { get; set; }
        public string Role { get; set; }
        public bool IsChecked { get; set; }
        public System.Drawing.Image TileImage { get; set; }
        /// <summary>
        /// Set to 2 when a real account picture is found and 0 for the fallback icon, by the ref
        /// overload of GetTileImage.
        /// </summary>
        public int BorderThickness { get; set; }
        #endregion

        #region Get System Users

        /// <summary>
        /// Each listed name is kept only when GetUserInfo returns non-null, and that method returns
        /// the name itself, so user equals username. GetSID is not guarded here, so a name that
        /// NTAccount cannot translate throws out of the whole call. Returns an empty list when the
        /// listing yields nothing.
        /// </summary>
        public static List<ActiveDirectoryUser> GetAllUsers()
        {
            string configMachineGuid = CommonRoutines.GetMachineGuid();
            List<ActiveDirectoryUser> list = new List<ActiveDirectoryUser>();

            List<string> usernames = GetAllUsernames();
            foreach (string username in usernames)
            {
                string user = GetUserInfo(username);
                if (user != null)
                {
                    ActiveDirectoryUser newUser = new ActiveDirectoryUser();
                    newUser.WindowsUserName = username;
                    newUser.Sid = GetSID(username);
                    // For user alice, the first source tried is
                    // LocalApplicationData\Temp\alice.bmp.
                    newUser.TileImage = GetBMPTile(user);
                    newUser.MachineGuid = configMachineGuid;
                    list.Add(newUser);
                }
            }

            return list;
        }

        /// <summary>
        /// Translates the account name to its SecurityIdentifier and returns the string form, such
        /// as S-1-5-21-...; a name that cannot be mapped throws IdentityNotMappedException to the
        /// caller.
        /// </summary>
        public static string GetSID(string username)
        {
            var account = new NTAccount(username);
            var sid = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
            return sid.ToString();
        }

        /// <summary>
        /// Level 1 of NetUserGetInfo fills a USER_INFO_1; its usri1_priv is 0 for guest, 1 for user
        /// and 2 for administrator, so guests, and names the call cannot read, come back as null.
        /// </summary>
        public static string GetUserInfo(string username)
        {
            IntPtr structPointer;
            // A null server name targets the local computer; any non-zero status returns null
            // before the buffer is read.
            if (NetworkAPI.NetUserGetInfo(null, username, 1, out structPointer) != 0)
            {
                return null;
            }
            NetworkAPI.USER_INFO_1 userInfo = (NetworkAPI.USER_INFO_1)Marshal.PtrToStructure(
                structPointer, typeof(NetworkAPI.USER_INFO_1));
            int level = userInfo.usri1_priv;
            // The privilege is copied into level before NetApiBufferFree, since the native buffer
            // must not be read after it is released.
            NetworkAPI.NetApiBufferFree(structPointer);

            if (level == 1 || level == 2)
            {
                return username;
            }
            return null;
        }

        public static List<string> GetAllUsernames()
        {
            List<string> usernames = new List<string>();
            int i, entriesRead, totalEntries, resumeHandle;
            IntPtr bufPtr;
            // Level 0 returns names only, as USER_INFO_0, and -1 as the preferred length lets the
            // API allocate as much as it needs. Only the entries returned by this one call are
            // collected.
            NetworkAPI.NetUserEnum(null, 0, 2, out bufPtr, -1, out entriesRead, out totalEntries, out resumeHandle);

            if (entriesRead > 0)
            {
                NetworkAPI.USER_INFO_0[] users = new NetworkAPI.USER_INFO_0[entriesRead];
                IntPtr iter = bufPtr;
                for (i = 0; i < entriesRead; i++)
                {
                    users[i] = (NetworkAPI.USER_INFO_0)Marshal.PtrToStructure(iter, typeof(NetworkAPI.USER_INFO_0));
                    // Advances by the marshaled size of USER_INFO_0 to reach the next array
                    // element; going through Int64 keeps the pointer arithmetic correct in 64-bit
                    // processes.
                    iter = new IntPtr(iter.ToInt64() + Marshal.SizeOf(typeof(NetworkAPI.USER_INFO_0)));
                    usernames.Add(users[i].Username);
                }
                // Freed only after every name has been marshaled into a managed string.
                NetworkAPI.NetApiBufferFree(bufPtr);
            }
            return usernames;
        }

        /// <summary>
        /// Keeps a WMI account when its name is in the local Users group, and otherwise checks the
        /// Administrators group. The addedUser flag and the breaks add each account at most once,
        /// in WMI account order. For example, an account in both groups is matched in the Users
        /// loop and skipped by the admin loop. Unlike GetAllUsers, the SID comes from WMI rather
        /// than NTAccount.
        /// </summary>
        public static List<ActiveDirectoryUser> GetAllUsers_OLD()
        {
            string configMachineGuid = CommonRoutines.GetMachineGuid();
            List<ActiveDirectoryUser> badUserList = GetBadUserList();
            List<string> goodUserList = GetGoodUserList();
            List<string> goodAdminList = GetGoodAdministratorList();

            List<ActiveDirectoryUser> sortedList = new List<ActiveDirectoryUser>();

            foreach (ActiveDirectoryUser fbUser in badUserList)
            {
                bool addedUser = false;
                foreach (string gUser in goodUserList)
                {
                    if (fbUser.WindowsUserName == gUser)
                    {
                        ActiveDirectoryUser newUser = new ActiveDirectoryUser();
                        newUser.WindowsUserName = fbUser.WindowsUserName;
                        newUser.Sid = fbUser.Sid;
                        newUser.MachineGuid = configMachineGuid;
                        newUser.TileImage = GetBMPTile(newUser.WindowsUserName);
                        sortedList.Add(newUser);
                        addedUser = true;
                        break;
                    }
                }

                if (!addedUser)
                {
                    foreach (string gAdmin in goodAdminList)
                    {
                        if (fbUser.WindowsUserName == gAdmin)
                        {
                            ActiveDirectoryUser newUser = new ActiveDirectoryUser();
                            newUser.WindowsUserName = fbUser.WindowsUserName;
                            newUser.Sid = fbUser.Sid;
                            newUser.MachineGuid = configMachineGuid;
                            newUser.TileImage = GetBMPTile(newUser.WindowsUserName);
                            sortedList.Add(newUser);
                            break;
                        }
                    }
                }
            }

            return sortedList;
        }

        /// <summary>
        /// Tries three sources in order: a cached bitmap at
        /// LocalApplicationData\Temp\&lt;name&gt;.bmp, then the shell account picture through
        /// GetTileImage, then the embedded WindowsIcon. For name bob with no Temp\bob.bmp, FromFile
        /// throws and the shell lookup runs. Image.FromFile keeps the file open until the image is
        /// disposed.
        /// </summary>
        private static System.Drawing.Image GetBMPTile(string name)
        {
            string bmpPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp\\" + name + ".bmp");
            try
            {
                return System.Drawing.Image.FromFile(bmpPath);
            }
            catch (Exception)
            {
                /* if we can't get the bmp file for the tile, try and grab the tile directly*/
                try
                {
                    // GetTileImage already substitutes the icon when GetUserTile returns null, so
                    // the inner catch is reached only if that path throws.
                    return GetTileImage(name);
                }
                catch (Exception)
                {
                    /*if we can't get any tile image file, then just use the windows icon*/
                    return AftermathClient.Properties.Resources.WindowsIcon;
                }
            }
        }

        /// <summary>
        /// Returns the shell account picture for name, or the bundled icon when GetUserTile yields
        /// null.
        /// </summary>
        private static System.Drawing.Image GetTileImage(string name)
        {
            System.Drawing.Image userTileImage = GetUserTile(name);
            if (userTileImage == null)
            {
                /* if we just cant figure out how to get the tile image */
                return AftermathClient.Properties.Resources.WindowsIcon;
            }
            else
            {
                return userTileImage;
            }
        }

        /// <summary>
        /// Overload that writes into the passed user instead of returning an image, setting the
        /// border along with the picture.
        /// </summary>
        private static void GetTileImage(ref ActiveDirectoryUser localUser)
        {
            /*This just uses a regular windows icon if there is no image found for the user.*/
            System.Drawing.Image userTileImage = GetUserTile(localUser.WindowsUserName);
            if (userTileImage == null)
            {
                /* if we just cant figure out how to get the tile image */
                localUser.TileImage = AftermathClient.Properties.Resources.WindowsIcon;
                localUser.BorderThickness = 0;
            }
            else
            {
                localUser.TileImage = userTileImage;
                localUser.BorderThickness = 2;
            }
        }

        /// <summary>
        /// Lists local members of the Administrators group through the Win32_GroupUser association.
        /// The condition reads
        /// GroupComponent="Win32_Group.Domain='&lt;machine&gt;',Name='Administrators'"; using the
        /// machine name as Domain limits the query to the local group.
        /// </summary>
        private static List<string> GetGoodAdministratorList()
        {
            string workgroupName = @System.Environment.MachineName;
            string groupName = "Administrators";

            List<string> users = new List<string>();

            StringBuilder groupQuery = new StringBuilder(@"GroupComponent=");
            groupQuery.Append('\"');
            groupQuery.Append(@"Win32_Group.Domain=");
            groupQuery.Append(@"'");
            groupQuery.Append(workgroupName);
            groupQuery.Append(@"'");
            groupQuery.Append(@",Name=");
            groupQuery.Append(@"'");
            groupQuery.Append(groupName);
            groupQuery.Append(@"'");
            groupQuery.Append('\"');

            // Query the relationship
            SelectQuery groupUsers = new SelectQuery(@"Win32_GroupUser", groupQuery.ToString());
            using ManagementObjectSearcher group = new ManagementObjectSearcher(groupUsers);
            using ManagementObjectCollection groupUserList = group.Get();

            // Each row's PartComponent is an object path to one member, and members of other
            // classes, such as nested groups, fail the class check and are skipped.
            foreach (ManagementObject groupUser in groupUserList)
            {
                ManagementPath userPath = new ManagementPath(groupUser["PartComponent"].ToString());
                groupUser.Dispose();
                if (userPath.ClassName == @"Win32_UserAccount")
                {
                    // Get just the username from the path like Win32_UserAccount.Domain="MyDomain",Name="UserName"
                    string[] pathParts = userPath.RelativePath.Split(@",".ToCharArray());
                    // Worked example: Win32_UserAccount.Domain="PC",Name="alice" splits on the
                    // comma, so pathParts[1] is Name="alice". The text after '=' is "alice", and
                    // replacing the quotes with spaces then trimming yields alice.
                    users.Add(pathParts[1].Substring(pathParts[1].IndexOf("=") + 1).Replace('\"', ' ').Trim());
                }
            }

            return users;
        }

        /// <summary>
        /// Same query and parsing as GetGoodAdministratorList, differing only in groupName, here
        /// the local Users group.
        /// </summary>
        private static List<string> GetGoodUserList()
        {
            string workgroupName = @System.Environment.MachineName;
            string groupName = "Users";

            List<string> users = new List<string>();
            StringBuilder groupQuery = new StringBuilder(@"GroupComponent=");
            groupQuery.Append('\"');
            groupQuery.Append(@"Win32_Group.Domain=");

            // Wrap the Domain and Name values in single quotes'
            groupQuery.Append(@"'");
            groupQuery.Append(workgroupName);
            groupQuery.Append(@"'");
            groupQuery.Append(@",Name=");
            groupQuery.Append(@"'");
            groupQuery.Append(groupName);
            groupQuery.Append(@"'");
            groupQuery.Append('\"');
            // Query the relationship
            SelectQuery groupUsers = new SelectQuery(@"Win32_GroupUser", groupQuery.ToString());
            using ManagementObjectSearcher group = new ManagementObjectSearcher(groupUsers);
            using ManagementObjectCollection groupUserList = group.Get();

            foreach (ManagementObject groupUser in groupUserList)
            {
                ManagementPath userPath = new ManagementPath(groupUser["PartComponent"].ToString());
                groupUser.Dispose();
                if (userPath.ClassName == @"Win32_UserAccount")
                {
                    // Get just the username from the path like Win32_UserAccount.Domain="MyDomain",Name="UserName"
                    string[] pathParts = userPath.RelativePath.Split(@",".ToCharArray());
                    users.Add(pathParts[1].Substring(pathParts[1].IndexOf("=") + 1).Replace('\"', ' ').Trim());
                }
            }
            return users;
        }

        /// <summary>
        /// Builds the full user list, including SID lookups and tile image loading, only to count
        /// it; GetAllUsers returns an empty list when no accounts qualify.
        /// </summary>
        public static int GetUserCount()
        {
            List<ActiveDirectoryUser> list = GetAllUsers();
            if (list != null)
            {
                return list.Count;
            }
            return 0;
        }

        /// <summary>
        /// Collects every Win32_UserAccount whose Status is OK, with its Name and SID from WMI, the
        /// shared machine GUID and an unchecked state. Group filtering happens afterwards in
        /// GetAllUsers_OLD.
        /// </summary>
        private static List<ActiveDirectoryUser> GetBadUserList()
        {
            string configMachineGuid = CommonRoutines.GetMachineGuid();
            List<ActiveDirectoryUser> list = new List<ActiveDirectoryUser>();
            SelectQuery query = new SelectQuery(@"Win32_UserAccount", "Status='OK'");
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            using ManagementObjectCollection accountList = searcher.Get();

            foreach (ManagementObject account in accountList)
            {
                ActiveDirectoryUser user = new ActiveDirectoryUser();
                user.WindowsUserName = account["Name"].ToString();
                user.Sid = account["SID"].ToString();
                // Name and SID have already been copied into strings, so the WMI object can be
                // disposed here.
                account.Dispose();
                user.MachineGuid = configMachineGuid;
                user.IsChecked = false;
                list.Add(user);
            }

            return list;
        }

        /// <summary>
        /// Asks the shell for the account picture file path, using a 1000-character buffer whose
        /// capacity is passed as the maximum length. A failing call surfaces as an exception and
        /// yields null.
        /// </summary>
        private static string GetUserTilePath(string username)
        {
            try
            {
                StringBuilder path = new StringBuilder(1000);
                GetUserTilePath(username, 0x80000000, path, path.Capacity);
                return path.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Imported by ordinal rather than by name; PreserveSig=false turns a failing HRESULT into
        /// a thrown exception, which the string overload of GetUserTilePath catches.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "#261",
          CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void GetUserTilePath(
          string username, // user's friendly name - NULL gets the current user
          UInt32 flags, // 0x80000000
          System.Text.StringBuilder picpath, // receives the file location of the account picture
          int maxLength // Longest possible path
        );

        /// <summary>
        /// Returns null on any failure; a null path from GetUserTilePath makes FromFile throw, so
        /// it also ends as null. GetTileImage checks for that null to choose the fallback icon.
        /// </summary>
        public static System.Drawing.Image GetUserTile(string username)
        {
            try
            {
                return System.Drawing.Image.FromFile(GetUserTilePath(username));
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the delegate to a local first, so a subscriber removed between the null check and
        /// the call cannot cause a NullReferenceException.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
