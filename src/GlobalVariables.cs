using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using AftermathClient.Business;
using AftermathClient.HelperClasses;

namespace AftermathClient
{
    /// <summary>
    /// The state of the client, shared by the screens, the Redirector and the helpers.
    /// </summary>
    public static class GlobalVariables
    {
        public static bool InDevMode;
        public static SubscriberInfo SubscriberInfo;
        public static SubscriberRoot SubscriberRoot;
        public static LoggedOnUser CurrentLoggedOnUser;
        public static AftermathMain AftermathMain;
        public static List<WhitelistItem> Whitelist;

        public static string API_DOMAIN;
        public static string API_ADDRESS;
        public static string API_CHALLENGE_PAGE;
        public static string API_PASSWORD_PAGE;
        public static string UserOperatingSystem;
        public static string UserMachineId;

        /// <summary>
        /// The subscriber's id and token, kept for every Windows account of the computer.
        /// </summary>
        public static readonly string ConfigFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Aftermath Client", "AftermathConfig.xml");

        /// <summary>
        /// Time the child has left; the timer counts it down once a second.
        /// </summary>
        public static TimeSpan UserTime;
        public static Timer timer;

        // the warning popup is shown once, when this much time is left
        private static readonly TimeSpan WarningTime = new TimeSpan(0, 1, 0);
        private static bool _warningShown;

        public static void StartTimer(TimeSpan time)
        {
            if (timer != null)
            {
                timer.Stop();
            }

            UserTime = time;
            _warningShown = false;
            timer = new Timer(1000);
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }

        public static void AddTime(TimeSpan time)
        {
            UserTime = UserTime.Add(time);
        }

        private static void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            UserTime = UserTime.Subtract(new TimeSpan(0, 0, 1));

            if (UserTime <= TimeSpan.Zero)
            {
                UserTime = TimeSpan.Zero;
                ((Timer)sender).Stop();
                return;
            }

            if (!_warningShown && UserTime <= WarningTime)
            {
                _warningShown = true;
                CommonRoutines.ShowTimeWarningPopupDispatcher();
            }
        }
    }
}
