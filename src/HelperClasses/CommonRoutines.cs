using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using AftermathClient.Business;
using AftermathClient.Views;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using RestSharp;
using System.Web;
using Aftermath.Controls;

namespace AftermathClient.HelperClasses
{
    /// <summary>
    /// this class holds a bunch of widely used routines in the Aftermath Client
    /// </summary>
    public static class CommonRoutines
    {
        /// <summary>
        /// Add the prefix if the string doesn't already have one
        /// </summary>
        /// <param name="redirectSite"></param>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public static string AddPrefix(string redirectSite, string sPrefix)
        {
            // front end change
            if (GlobalVariables.InDevMode)
            {
                // Dev mode overrides whatever prefix the caller passed, so dev servers are always
                // addressed over plain http.
                sPrefix = "http://";
            }

            string result = string.Empty;

            // if it doesn't start with the prefix then add it automatically
            if (Strings.Left(redirectSite, sPrefix.Length) != sPrefix)
            {
                result = sPrefix + redirectSite;
            }
            else
            {
                result = redirectSite;
            }

            return result;
        }

        /// <summary>
        /// called when the aftermath://
        /// when the user tries to play a new game, this function is called
        /// </summary>
        /// <param name="bFullRequest"></param>
        public static void ProcessGameParameters(string bFullRequest)
        {
            // Every failure below, from a malformed URI to a server error, is swallowed and the
            // method returns with no popup shown.
            try
            {
                Uri uri = new Uri(bFullRequest);

                // Get returns null for a missing parameter, so the query must carry both a
                // non-empty id and token, e.g. "?id=5&token=abc".
                string id = HttpUtility.ParseQueryString(uri.Query).Get("id");
                string token = HttpUtility.ParseQueryString(uri.Query).Get("token");

                // look for a minimum of two parameters
                if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(token))
                {
                    return; // exit false
                }
             
                // read the child data
                User2 child = DataAccess.GetSingleUserData(id, token, GlobalVariables.CurrentLoggedOnUser);

                // no matching child
                if (child == null)
                {
                    return; // exit false
                }

                if (string.IsNullOrEmpty(child.TimeAvail))
                {
                    return;
                }

                int iTime;
                // TimeAvail is whole minutes. If it does not parse, there is no server update and
                // no timer change, yet the time-left popup below is still shown.
                bool timeParsed = Int32.TryParse(child.TimeAvail, out iTime);

                // in other cases its true now
                if (timeParsed == true)
                {
                    if (iTime == 0) // no time
                    {
                        return; // exit false
                    }

                    // this property is very sensitive, do not try to read a value from any other object
                    // client time defaults to server time on start, the timer is started and used on all the popups
                    // this means that if you go from client 1 session 1 to say client 1 session 2 and then to the second client
                    // without making this call back to the server each time and using the time you had left the last time
                    // would be too slow
                    // in order to match the client time with the top right hand label of the client window with the popup
                    // this call back to the server to get servertime will not take place nor needs it to
                    // don't remove the call back to the server again!
                    DataAccess.PutChildData(child, GlobalVariables.CurrentLoggedOnUser);

                    // this is empty, create timer, pass the timespan object from the server time
                    if (GlobalVariables.timer == null)
                    {
                        // The first grant creates the timer, e.g. TimeAvail "45" gives 45 minutes.
                        // Returning here keeps the popup from being queued twice.
                        GlobalVariables.StartTimer(new TimeSpan(0, iTime, 0));

                        CommonRoutines.ShowTimeLeftPopupDispatcher();
                        return;
                    }
                    else
                    {
                        // we have a timer, so we are currently playing a game
                        // the user is maybe off trying to make anymore games... add the time to the existing time in the
                        // timer and continue as is
                        if (GlobalVariables.timer.Enabled)
                        {
                            // A running timer is passed to AddTime; a stopped one is restarted
                            // with only the new minutes.
                            GlobalVariables.AddTime(new TimeSpan(0, iTime, 0));
                        }
                        else
                        {
                            // if it's not enabled then start it up
                            GlobalVariables.StartTimer(new TimeSpan(0, iTime, 0));
                        }
                    }
                }

                // kids have enough time still in this instance so therefore we can let them continue playing without
                // action taken on the client side routines
                CommonRoutines.ShowTimeLeftPopupDispatcher();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// get the guid from the machine levelput Microsoft Cryptography in the search box to find the registry entry\
        /// 
        /// this will return the machine id from the machine
        /// </summary>
        /// <returns>GUID as a string.Empty</returns>
        public static string GetMachineGuid()
        {
            string machineGuid = string.Empty;

            // support for windows 8 64 bit: if the default registry view has no guid,
            // check the 64bit location for the guid

            using RegistryKey cryptography = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
            if (cryptography != null)
            {
                if (cryptography.GetValue("MachineGuid") != null)
                {
                    machineGuid = cryptography.GetValue("MachineGuid").ToString();
                }
            }

            if (string.IsNullOrEmpty(machineGuid))
            {
                // A 32-bit process on 64-bit Windows reads the redirected registry view, where
                // MachineGuid can be absent, so the 64-bit view is tried. A missing key or value
                // here throws to the caller.
                using RegistryKey local = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using RegistryKey cryptography64 = local.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
                machineGuid = cryptography64.GetValue("MachineGuid").ToString();
            }

            return machineGuid;
        }

        /// <summary>
        /// get the SID for the user based on the current user logged in.
        /// </summary>
        /// <returns></returns>
        private static string GetSystemUserId()
        {
            // current log in for the user
            WindowsIdentity identity = WindowsIdentity.GetCurrent();

            // Returns the account SID string, or an empty string when the identity or its SID is
            // unavailable.
            if (identity != null)
            {
                if (identity.User != null)
                {
                    return identity.User.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Machine id is the SID
        /// </summary>
        /// <returns></returns>
        public static User MatchLoggedInUser()
        {
            // get current user logged into windows
            string currentLoggedInUserId = GetSystemUserId();

            // With no SID nothing can match, so the subscriber list is not queried.
            if (string.IsNullOrEmpty(currentLoggedInUserId))
            {
                return null;
            }

            // Matches the Windows account SID against every registered machine of every
            // subscriber. If several subscribers list the same SID, the first in list order wins.
            var match = from subscriber in GlobalVariables.SubscriberRoot.users
                        from machine in subscriber.machines
                        where machine.MachineUserID == currentLoggedInUserId
                        select subscriber;

            // return the subscriber that has the machine registered OR return NULL
            return match.FirstOrDefault();
        }

        /// <summary>
        /// basic check for internet connection by trying to resolve www.google.com
        /// from the DNS
        /// </summary>
        /// <returns></returns>
        public static bool CheckForInternetConnection()
        {
            // Only a DNS lookup of a fixed name is made and no connection is opened. An empty
            // result throws on [0] and ends in the catch as false.
            try
            {
                string sNetWorkName = "www.google.com";
                IPAddress[] addresslist = Dns.GetHostAddresses(sNetWorkName);

                // if we get anything from the DNS then the length should be longer than 6

                if (addresslist[0].ToString().Length > 6) // return address
                {
                    return true;
                }
                return false;
            }
            catch
            {
                // something wrong with the internet - firewall?
                return false;
            }
        }

        /// <summary>
        /// basic function to check we dont allow invalid emails in the database
        /// </summary>
        /// <param name="EmailAddress"></param>
        /// <returns></returns>
        public static bool CheckEmail(string EmailAddress)
        {
            string strPattern = "^([0-9a-zA-Z]([-.\\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\\w]*[0-9a-zA-Z]\\.)+[a-zA-Z]{2,9})$";

            if (Regex.IsMatch(EmailAddress, strPattern))
            {
                return true;
            }

            // if we dont match the regular expression then we fail
            return false;
        }

        /// <summary>
        /// check the domain name added
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool IsValidDomainName(string url)
        {
            if (url.StartsWith("www."))
            {
                return false;
            }

            // skip our own server
            if (url.Contains("service.example"))
            {
                // This is a substring test, so any name containing the service domain is refused,
                // not just the domain itself.
                return false;
            }

            // no uri for that host ie no domain
            if (Uri.CheckHostName(url) == UriHostNameType.Unknown)
            {
                // CheckHostName also accepts IPv4 text, which is then judged only by the length of
                // its last part.
                return false;
            }

            // lastIndexOf could be -1
            // substring(-1 + 1) results in no exception but still length 0
            int position = url.LastIndexOf('.') + 1;

            if (position == 0)
            {
                // Single-label names such as localhost stop here.
                return false;
            }

            // check tld is valid length ie check for .c
            string tld = url.Substring(position);

            // "example.c" fails here and "example.co" passes.
            if (tld.Length < 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// write the aftermath xml file out to common application data folder off
        /// program data\
        /// </summary>
        public static void CreateCommonApplicationDataConfigFile()
        {
            // Any failure, such as denied write access, is swallowed, so the file may be missing
            // or stale afterwards.
            try
            {
                string sPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Aftermath Client");

                if (!(Directory.Exists(sPath)))
                {
                    Directory.CreateDirectory(sPath);
                }

                XmlSerializer serializer = new XmlSerializer(typeof(AftermathConfig));

                AftermathConfig config = new AftermathConfig();
                // Only the subscription id and token are set; the dev server fields are not filled
                // in here.
                config.subscriptionId = GlobalVariables.SubscriberInfo.SubsrciberId;
                config.token = GlobalVariables.SubscriberInfo.Token;

                using (TextWriter writer = new StreamWriter(GlobalVariables.ConfigFilename))
                {
                    serializer.Serialize(writer, config);
                }
            }
            catch (Exception)
            {
                // don't care
            }
        }

        public static bool CheckConfigFileExists()
        {
            return File.Exists(GlobalVariables.ConfigFilename);
        }

        /// <summary>
        /// read xml config file and return subscriber data from there if we have it
        /// 
        /// the config file is written under the common application data folder for all users
        /// </summary>
        /// <returns>SubscriberInfo</returns>
        public static SubscriberInfo GetConfigData()
        {
            // Null covers both a missing file and one that cannot be read or deserialized; callers
            // cannot tell them apart.
            if (!(File.Exists(GlobalVariables.ConfigFilename)))
            {
                return null;
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(AftermathConfig));

                using (FileStream fileStream = new FileStream(GlobalVariables.ConfigFilename, FileMode.Open, FileAccess.Read))
                {
                    // read in the client database entity from the file
                    AftermathConfig config = (AftermathConfig)serializer.Deserialize(fileStream);

                    // now we have the client db entity we can return the idf and token
                    SubscriberInfo info = new SubscriberInfo();
                    info.Token = config.token;
                    info.SubsrciberId = config.subscriptionId;

                    fileStream.Close();

                    return info;
                }
            }
            catch (Exception)
            {
                // this is an invalid config file
                return null;
            }
        }

        public static AftermathConfig GetDevServer()
        {
            // The presence of this file beside the client alone switches the client to dev
            // settings through SetupServerDetails.
            string sDevLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dev.config");

            if (!(File.Exists(sDevLocation)))
            {
                return null;
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(AftermathConfig));

                using (FileStream fileStream = new FileStream(sDevLocation, FileMode.Open, FileAccess.Read))
                {
                    // read in the client database entity from the file
                    AftermathConfig config = (AftermathConfig)serializer.Deserialize(fileStream);

                    // see if we have the api address, else this config file is invalid
                    if (string.IsNullOrEmpty(config.apiAddress))
                    {
                        // Both apiAddress and host are required. Otherwise null is returned and
                        // the live settings are used.
                        return null;
                    }

                    if (string.IsNullOrEmpty(config.host))
                    {
                        return null;
                    }

                    fileStream.Close();

                    return config;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// check if we are running as administrator
        /// </summary>
        /// <returns></returns>
        public static bool IsUserAdministrator()
        {
            // Under UAC an administrator account running unelevated has a filtered token, so this
            // returns false until the process is elevated.
            bool isAdmin;
            try
            {
                //get the currently logged in user
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException)
            {
                isAdmin = false;
            }
            catch (Exception)
            {
                isAdmin = false;
            }
            return isAdmin;
        }

        /// <summary>
        /// display the time left popup, currently called from the Windows.RedirectPage
        /// </summary>
        public static void ShowTime()
        {
            // 10 seconds
            GlobalVariables.AftermathMain.taskBarControl.ShowCustomBalloon(new AftermathPopup("Time left", true), System.Windows.Controls.Primitives.PopupAnimation.Slide, 10000);
        }

        /// <summary>
        /// called from the driver which is on a background thread so we cannot use
        /// a function which relies on UI thread items, so we call this function
        /// which invokes the other function on the UI thread
        /// </summary>
        private static void ShowTimeLeftPopup()
        {
            GlobalVariables.AftermathMain.ShowPopup(10000, "Time left:", true);
        }

        /// <summary>
        /// The popup is queued on the main window's dispatcher and this returns at once. It appears
        /// after work already queued at Normal priority or higher.
        /// </summary>
        public static void ShowTimeLeftPopupDispatcher()
        {
            // call our function to set the flag to allow the threads to set state / continue
            // this can't be called from the driver as it's not on the UI thread and gets finalized
            // as soon as it's called from the driver
            GlobalVariables.AftermathMain.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EventHandler((object a, EventArgs e) =>
                {
                    CommonRoutines.ShowTimeLeftPopup();
                }), null, null);
        }

        private static void ShowTimeWarningPopup()
        {
            GlobalVariables.AftermathMain.ShowPopup(30000, "Your time is nearly up!", true);
        }

        public static void ShowTimeWarningPopupDispatcher()
        {
            // call our function to set the flag to allow the threads to set state / continue
            // this can't be called from the driver as it's not on the UI thread and gets finalized
            // as soon as it's called from the driver
            GlobalVariables.AftermathMain.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EventHandler((object a, EventArgs e) =>
            {
                CommonRoutines.ShowTimeWarningPopup();
            }), null, null);
        }

        /// <summary>
        /// shows a popup balloon telling you the time is up
        /// </summary>
        private static void ShowTimeIsUpPopup(string blacklistUrl)
        {
            try
            {
                // don't show it while another balloon is open
                if (GlobalVariables.AftermathMain.taskBarControl.CustomBalloon != null)
                {
                    // A time-is-up message that arrives while another custom balloon is open is
                    // dropped, not queued.
                    if (GlobalVariables.AftermathMain.taskBarControl.CustomBalloon.IsOpen)
                    {
                        return;
                    }
                }

                // if we didnt get anything back from the server....
                // just say the time is up message for general case
                string sMessage;

                if (string.IsNullOrEmpty(blacklistUrl))
                {
                    sMessage = "Your time is up!";
                }
                else
                {
                    // e.g. "facebook.com" gives "Your facebook.com time is up!".
                    sMessage = "Your " + blacklistUrl + " time is up!";
                }

                GlobalVariables.AftermathMain.ShowPopup(10000, sMessage, true);
            }
            catch (Exception)
            {
            }
        }

        public static void ShowTimeIsUpPopupDispatcher(string sHost)
        {
            // call our function to set the flag to allow the threads to set state / continue
            // this can't be called from the driver as it's not on the UI thread and gets finalized
            // as soon as it's called from the driver
            GlobalVariables.AftermathMain.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EventHandler((object a, EventArgs e) =>
            {
                CommonRoutines.ShowTimeIsUpPopup(sHost);
            }), null, null);
        }

        /// <summary>
        /// check the http response constant across the app
        /// we need to show some user faced errors
        /// </summary>
        public static bool CheckAPIResponse(IRestResponse response, ref ErrorPanel errorPanel)
        {
            // Anything other than 200 OK, other 2xx codes included, counts as failure, and the
            // header always reads "Error saving".
            if (response.StatusCode != HttpStatusCode.OK)
            {
                errorPanel.IsLoading = true;
                errorPanel.txtMessage.Text = "Error saving";

                // Bodies longer than 80 characters, such as a full error page, are replaced by
                // fixed text.
                if (response.Content.Length > 80)
                {
                    errorPanel.txtSubMessage.Text = "Unknown error";
                }
                else
                {
                    errorPanel.txtSubMessage.Text = response.Content;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// show the unhandled error control :)
        /// </summary>
        public static void DisplayUnhandledError(ref ErrorPanel errorPanel, string mainMessage, string subMessage)
        {
            errorPanel.IsLoading = true;
            errorPanel.txtMessage.Text = mainMessage;
            errorPanel.txtSubMessage.Text = subMessage;
        }

        /// <summary>
        /// make the redirection page address for when we need it
        /// this is the page that accepts the aftermath:// flow
        /// </summary>
        /// <param name="bFullRequest"></param>
        /// <returns></returns>
        public static string GetGameRedirectionString(string bFullRequest)
        {
            // Requires CurrentLoggedOnUser to be set. The challenge page is configured without a
            // scheme, so the result has none either.
            string sRedirectURL = GlobalVariables.API_CHALLENGE_PAGE;
            // id, token and machine-id are appended unencoded, so they must not contain & or =.
            // Only origURL and client-os are URL-encoded.
            sRedirectURL = sRedirectURL + "?id=" + GlobalVariables.CurrentLoggedOnUser.AftermathUserId;
            sRedirectURL = sRedirectURL + "&token=" + GlobalVariables.CurrentLoggedOnUser.Token;

            if (!string.IsNullOrEmpty(bFullRequest))
            {
                sRedirectURL = sRedirectURL + "&origURL=" + HttpUtility.UrlEncode(bFullRequest);
            }

            sRedirectURL = sRedirectURL + "&client-os=" + HttpUtility.UrlEncode(GlobalVariables.UserOperatingSystem);
            sRedirectURL += "&client-vers=1.3.0.1";
            sRedirectURL = sRedirectURL + "&machine-id=" + GlobalVariables.UserMachineId;

            return sRedirectURL;
        }

        /// <summary>
        /// A new list is built on every call, so callers may change it. Entries are bare domains,
        /// as IsValidDomainName requires.
        /// </summary>
        public static List<Blacklist> GetDefaultBlacklist()
        {
            return new List<Blacklist>() { 
                new Blacklist("facebook.com"),                    
                new Blacklist("twitter.com"),
                new Blacklist("youtube.com")
            };
        }

        public static void DisplayHandledError(ref ErrorPanel errorPanel, Exception exception)
        {
            errorPanel.IsLoading = true;
            errorPanel.txtMessage.Text = "Windows Error";

            // A non-null exception with a null Message leaves the previous sub-message text in
            // place.
            if (exception != null)
            {
                if (exception.Message != null)
                {
                    errorPanel.txtSubMessage.Text = exception.Message;
                }
            }
            else
            {
                errorPanel.txtSubMessage.Text = "Unknown Error occurred";
            }
        }

        /// <summary>
        /// generic for custom messages
        /// </summary>
        /// <param name="customerHeader"></param>
        /// <param name="customerMessage"></param>
        public static void DisplayHandledError(ref ErrorPanel errorPanel, string customerHeader, string customerMessage)
        {
            errorPanel.IsLoading = true;
            errorPanel.txtMessage.Text = customerHeader;
            errorPanel.txtSubMessage.Text = customerMessage;
        }

        /// <summary>
        /// get server data and config the client to use the dev or the live server urls
        /// starts off with live urls by default
        /// </summary>
        public static void SetupServerDetails()
        {
            try
            {
                AftermathConfig server = GetDevServer();

                if (server != null)
                {
                    GlobalVariables.API_DOMAIN = server.host;

                    if (!string.IsNullOrEmpty(server.prefix))
                    {
                        GlobalVariables.API_ADDRESS = server.prefix + "://" + server.apiAddress + "/api";
                    }
                    else
                    {
                        GlobalVariables.API_ADDRESS = "http://" + server.apiAddress + "/api";
                    }

                    // As in the live settings, the challenge page has no scheme, and the password
                    // page always uses http whatever the prefix.
                    GlobalVariables.API_CHALLENGE_PAGE = server.apiAddress + "/challenge/";
                    GlobalVariables.API_PASSWORD_PAGE = "http://" + server.apiAddress + "/site/password";

                    GlobalVariables.InDevMode = true;
                }
                else // get the default server address
                {
                    SetLiveServerSettings();
                }
            }
            catch (Exception)
            {
                SetLiveServerSettings();
            }
        }

        /// <summary>
        /// config to the live serverside addresss
        /// </summary>
        private static void SetLiveServerSettings()
        {
            GlobalVariables.API_DOMAIN = "service.example";
            GlobalVariables.API_ADDRESS = "https://" + GlobalVariables.API_DOMAIN + "/api";
            GlobalVariables.API_CHALLENGE_PAGE = GlobalVariables.API_DOMAIN + "/challenge/";
            GlobalVariables.API_PASSWORD_PAGE = "http://" + "service.example/site/password";
            GlobalVariables.InDevMode = false;
        }

        /// <summary>
        /// get a new client for RestSharp
        /// </summary>
        /// <returns></returns>
        public static RestClient GetRestClient()
        {
            // API_ADDRESS is read when the client is built, so clients created before
            // SetupServerDetails runs keep the old address.
            return new RestClient(GlobalVariables.API_ADDRESS)
            {
                UserAgent = "Aftermath Windows v1.3.0.1"
            };
        }

        /// <summary>
        /// check for UAC
        /// if the setting is missing then it will return true
        /// </summary>
        /// <returns></returns>
        public static bool IsUacEnabled()
        {
            string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
            // The -1 default applies only when the value is missing. Any value other than 0, -1
            // included, counts as enabled.
            object registryValueObject = Registry.GetValue(key, "EnableLUA", -1);

            if ((int)registryValueObject == 0)
            {
                return false;
            }

            if ((int)registryValueObject == 1)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// function is referenced from this site to detect for vista and greater:
        /// http://stackoverflow.com/questions/1582322/why-is-tabletopc-included-in-platform-for-detecting-operatingsystem-on-net
        /// </summary>
        /// <returns></returns>
        public static bool IsWinVistaOrHigher()
        {
            OperatingSystem os = Environment.OSVersion;
            // Vista is NT 6.0, so a major version of 6 or more means Vista or later.
            return os.Platform == PlatformID.Win32NT && (os.Version.Major >= 6);
        }

        /// <summary>
        /// Check to see if the host is a blacklisted url
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool HostIsAMatch(Blacklist item, string sHost)
        {
            // match with or without the www so we can block twitter.com and www.twitter.com
            string sTest = sHost;

            // peel off the www
            if (sTest.Contains("www."))
            {
                sTest = sTest.Replace("www.", string.Empty);
            }

            // just check for the main url
            if (item.url == sTest)
            {
                return true;
            }

            // now append the www and check again
            if (item.url == "www." + sTest)
            {
                return true;
            }

            // Matching is exact and case-sensitive, so a subdomain such as mobile.twitter.com does
            // not match a twitter.com entry.
            return false;
        }

        public static string GetProcessOwner(int processId)
        {
            string query = "Select * From Win32_Process Where ProcessID = " + processId;
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            using ManagementObjectCollection processList = searcher.Get();

            foreach (ManagementObject obj in processList)
            {
                // GetOwner fills argList with the user and then the domain, and returns 0 on
                // success. Only the user name is returned.
                string[] argList = new string[] { string.Empty, string.Empty };
                int returnVal = Convert.ToInt32(obj.InvokeMethod("GetOwner", argList));
                obj.Dispose();
                if (returnVal == 0)
                {
                    // return the user name
                    return argList[0];
                }
            }

            // Reached when no such process exists or GetOwner did not succeed.
            return "NO OWNER";
        }
    }
}
