/*
 * Declares the Netapi32 calls that enumerate local accounts, read one account and free the buffers
 * they return, along with the USER_INFO layouts those buffers hold. A buffer returned through
 * bufptr has to be released with NetApiBufferFree once it has been marshalled.
 */
using System;
using System.Runtime.InteropServices;

namespace AftermathClient.HelperClasses
{
    /// <summary>
    /// The netapi32 calls that list the local Windows accounts.
    /// </summary>
    public static class NetworkAPI
    {
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetUserEnum(string servername, int level, int filter, out IntPtr bufptr, int prefmaxlen,
            out int entriesread, out int totalentries, out int resume_handle);

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetUserGetInfo(string servername, string username, int level, out IntPtr bufptr);

        [DllImport("Netapi32.dll")]
        public static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// With level 0, NetUserEnum returns an array of these, one name per account.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct USER_INFO_0
        {
            public string Username;
        }

        /// <summary>
        /// Sequential layout makes the fields follow the native USER_INFO_1 order, so reordering
        /// them would misread the buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct USER_INFO_1
        {
            public string usri1_name;
            public string usri1_password;
            public int usri1_password_age;
            public int usri1_priv;
            public string usri1_home_dir;
            public string usri1_comment;
            public int usri1_flags;
            public string usri1_script_path;
        }
    }
}
