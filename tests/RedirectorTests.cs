/*
 * Drives the Redirector through DataController, which plays the network driver, to check how the
 * client treats requests for the service's cashout and challenge pages and how the minute timer in
 * GlobalVariables behaves. The constructor runs before each test: it signs up a subscriber with a
 * unique email, adds a child, sets that child's available time to 15 minutes on the server and
 * makes the child the logged-on user with the timer cleared. Dispose stops any timer a test
 * started and clears the logged-on user, because both live in static GlobalVariables that every
 * test shares.
 */
using System;
using System.Threading;
using AftermathClient.Business;
using AftermathClient.HelperClasses;
using PCProxyLib;
using Xunit;

namespace AftermathClient.Tests
{
    public class RedirectorTests : IClassFixture<ServiceFixture>, IDisposable
    {
        private readonly ServiceFixture _service;
        private readonly DataController _driver = new DataController();
        private readonly string _childId;
        private readonly string _token;

        public RedirectorTests(ServiceFixture service)
        {
            _service = service;
            // joined as AftermathMain joins them
            _driver.ParentalControl = new Redirector(_driver);

            _token = _service.SignUp("child" + Guid.NewGuid().ToString("N") + "@example.com").Token;
            string childId = null;
            DataAccess.PostNewChildData(new User2 { FirstName = "Kim", YearOfBirth = "2011", Gender = "M" }, ref childId);
            _childId = childId;
            // A cashout grants time only when its id and token belong to this user, as
            // GameParametersNeedIdAndToken checks.
            LoggedOnUser user = new LoggedOnUser { Name = "Kim", AftermathUserId = _childId, Token = _token, Blacklist = CommonRoutines.GetDefaultBlacklist(), WindowsUserName = "kim" };

            // the child has won a challenge worth 15 minutes
            DataAccess.PutChildData(new User2 { id = _childId, FirstName = "Kim", YearOfBirth = "2011", Gender = "M", TimeAvail = "15" }, user);

            GlobalVariables.CurrentLoggedOnUser = user;
            GlobalVariables.timer = null;
            GlobalVariables.UserTime = TimeSpan.Zero;
        }

        public void Dispose()
        {
            if (GlobalVariables.timer != null)
            {
                GlobalVariables.timer.Stop();
                GlobalVariables.timer = null;
            }
            GlobalVariables.CurrentLoggedOnUser = null;
        }

        private _ActionType Request(string host, string url)
        {
            string redirectTo;
            // Every request comes from process 1234 over plain http on port 80; only host and url
            // change, and the redirect target is thrown away.
            return _driver.Request(1234, "127.0.0.1", 80, false, host, url, out redirectTo);
        }

        private string ServiceHost
        {
            // The loopback address with the fixture's port, the same host that SignUp puts in the
            // challenge page address.
            get { return "127.0.0.1:" + _service.Port; }
        }

        private static void AssertMinutes(int minutes)
        {
            // the timer may have ticked once or twice since the grant
            Assert.InRange(GlobalVariables.UserTime, new TimeSpan(0, minutes, 0).Subtract(new TimeSpan(0, 0, 5)), new TimeSpan(0, minutes, 0));
        }

        [Fact]
        public void CashoutGrantsTheChildsMinutesAndASecondGrantAdds()
        {
            // The Redirector answers atSkip, and the child's 15 minutes held on the server are
            // added to UserTime and the countdown starts.
            Assert.Equal(_ActionType.atSkip, Request(ServiceHost, "/cashout?id=" + _childId + "&token=" + _token));
            AssertMinutes(15);
            Assert.True(GlobalVariables.timer.Enabled);

            Request(ServiceHost, "/cashout?id=" + _childId + "&token=" + _token);
            // The second cashout adds another 15 to what remains, about 30 in all, so grants add
            // up rather than reset.
            AssertMinutes(30);
        }

        [Fact]
        public void NoTimeIsGrantedWithoutALoggedOnUserOrACashout()
        {
            GlobalVariables.CurrentLoggedOnUser = null;
            // With nobody logged on the cashout still gets atSkip but grants nothing.
            Assert.Equal(_ActionType.atSkip, Request(ServiceHost, "/cashout?id=" + _childId + "&token=" + _token));
            Assert.Equal(TimeSpan.Zero, GlobalVariables.UserTime);

            GlobalVariables.CurrentLoggedOnUser = new LoggedOnUser { AftermathUserId = _childId, Token = _token, Blacklist = CommonRoutines.GetDefaultBlacklist() };
            // Unlike cashout, a challenge page request grants no time and starts no timer.
            Assert.Equal(_ActionType.atSkip, Request(ServiceHost, "/challenge/?id=" + _childId + "&token=" + _token));
            Assert.Equal(TimeSpan.Zero, GlobalVariables.UserTime);
            Assert.Null(GlobalVariables.timer);
        }

        [Fact]
        public void GameParametersNeedIdAndToken()
        {
            // The calls lack the id, lack the token, or carry a wrong token, and none of them
            // grants time.
            CommonRoutines.ProcessGameParameters("http://" + ServiceHost + "/cashout?id=" + _childId);
            CommonRoutines.ProcessGameParameters("http://" + ServiceHost + "/cashout?token=" + _token);
            CommonRoutines.ProcessGameParameters("http://" + ServiceHost + "/cashout?id=" + _childId + "&token=wrong");
            Assert.Equal(TimeSpan.Zero, GlobalVariables.UserTime);
            Assert.Null(GlobalVariables.timer);
        }

        [Fact]
        public void ChallengeAddressCarriesTheChildAndTheOriginalRequest()
        {
            // The challenge address reads these static values, so the test sets each one before
            // building it.
            GlobalVariables.InDevMode = false;
            GlobalVariables.UserOperatingSystem = "Microsoft Windows NT 10.0";
            GlobalVariables.UserMachineId = "machine-guid";

            string address = CommonRoutines.AddPrefix(CommonRoutines.GetGameRedirectionString("https://facebook.com/home?a=1"), "https://");

            Assert.Equal("https://" + ServiceHost + "/challenge/?id=" + _childId + "&token=" + _token
                + "&origURL=https%3a%2f%2ffacebook.com%2fhome%3fa%3d1&client-os=Microsoft+Windows+NT+10.0&client-vers=1.3.0.1&machine-id=machine-guid", address);
            Assert.Equal(address, CommonRoutines.AddPrefix(address, "https://"));

            // dev servers are always reached over plain http
            GlobalVariables.InDevMode = true;
            // A null original URL still gives a challenge address.
            Assert.StartsWith("http://" + ServiceHost + "/challenge/?", CommonRoutines.AddPrefix(CommonRoutines.GetGameRedirectionString(null), "https://"));
            GlobalVariables.InDevMode = false;
        }

        [Fact]
        public void TimerCountsDownAndStopsAtZero()
        {
            // Two seconds plus one added gives three; one tick may already have passed, hence the
            // range of two to three seconds.
            GlobalVariables.StartTimer(new TimeSpan(0, 0, 2));
            GlobalVariables.AddTime(new TimeSpan(0, 0, 1));
            Assert.InRange(GlobalVariables.UserTime, new TimeSpan(0, 0, 2), new TimeSpan(0, 0, 3));

            // After 4.5 seconds the count has stopped at zero, not gone negative, and the timer
            // has turned itself off.
            Thread.Sleep(4500);
            Assert.Equal(TimeSpan.Zero, GlobalVariables.UserTime);
            Assert.False(GlobalVariables.timer.Enabled);
        }
    }
}
