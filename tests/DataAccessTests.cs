/*
 * Exercises DataAccess against the local ApiServer started by ServiceFixture: signing up and
 * logging in, reading a subscriber's children, linking a Windows account as a machine, moving and
 * deleting machines, replacing a blacklist and posting errors. Each test calls SignUp first, which
 * points GlobalVariables at the local server and stores the new subscriber's token there, and the
 * DataAccess calls that follow read that token. The fixture and its server are shared by all tests
 * in the class, so each test signs up with its own email.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using AftermathClient.Business;
using AftermathClient.HelperClasses;
using RestSharp;
using Xunit;

namespace AftermathClient.Tests
{
    public class DataAccessTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _service;

        public DataAccessTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Adds a child under the current subscriber and returns the id the service assigned, which
        /// PostNewChildData writes into the ref argument; a non-OK reply fails the calling test
        /// here.
        /// </summary>
        private static string AddChild(string firstName)
        {
            string customerId = null;
            IRestResponse response = DataAccess.PostNewChildData(new User2 { FirstName = firstName, YearOfBirth = "2012", Gender = "F" }, ref customerId);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return customerId;
        }

        /// <summary>
        /// Reads the whole subscriber record again on every call, so the result always shows the
        /// server's current state; Single throws if the id is missing or appears twice.
        /// </summary>
        private static User Child(string id)
        {
            return DataAccess.GetSubsciberUserData().users.Single(u => u.user.id == id);
        }

        [Fact]
        public void SignUpThenLogInWithGoodAndBadCredentials()
        {
            SubscriberInfo registered = _service.SignUp("login@example.com");
            Assert.Equal(HttpStatusCode.OK, registered.StatusCode);

            SubscriberInfo info = DataAccess.GetSubsciberInfo("login@example.com", "secret");
            Assert.Equal(HttpStatusCode.OK, info.StatusCode);
            // Logging in returns the same token and id that sign-up gave, so either one can be
            // used for later calls.
            Assert.Equal(registered.Token, info.Token);
            Assert.Equal(registered.SubsrciberId, info.SubsrciberId);

            SubscriberInfo refused = DataAccess.GetSubsciberInfo("login@example.com", "wrong");
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Equal("Invalid email or password", refused.ErrorMessage);
            // A refused login carries the status and the server's message but no token.
            Assert.Null(refused.Token);

            // the same email cannot sign up twice
            Assert.NotEqual(HttpStatusCode.OK, DataAccess.PostNewSubscriber(new NewSubscriber { Email = "LOGIN@example.com", Password = "x" }).StatusCode);
        }

        [Fact]
        public void SubscriberDataNeedsAGoodToken()
        {
            _service.SignUp("data@example.com");
            SubscriberRoot root = DataAccess.GetSubsciberUserData();
            Assert.Equal(HttpStatusCode.OK, root.HttpStatusCode);
            Assert.Equal("data@example.com", root.subscriber.Email);
            // A new subscriber has no children yet, so users is an empty list, not null.
            Assert.Empty(root.users);

            // With an unknown token GetSubsciberUserData returns null rather than a record with an
            // error status.
            GlobalVariables.SubscriberInfo = new SubscriberInfo { Token = "not-a-token" };
            Assert.Null(DataAccess.GetSubsciberUserData());
        }

        [Fact]
        public void LinkingAnAccountCreatesChildMachineAndDefaultBlacklist()
        {
            _service.SignUp("link@example.com");
            string childId = AddChild("Sam");
            ActiveDirectoryUser account = new ActiveDirectoryUser { WindowsUserName = "sam", Sid = "S-1-5-21-1001", MachineGuid = "machine-guid" };
            // The machine record takes the account's Sid as MachineUserID and its MachineGuid as
            // MachineID, as checked below.
            Assert.Equal(HttpStatusCode.OK, DataAccess.PostNewMachine(childId, account).StatusCode);
            Assert.Equal(HttpStatusCode.OK, DataAccess.PostBlacklist(childId, CommonRoutines.GetDefaultBlacklist()).StatusCode);

            User child = Child(childId);
            Assert.Equal("Sam", child.user.FirstName);
            Machine machine = Assert.Single(child.machines);
            Assert.Equal("S-1-5-21-1001", machine.MachineUserID);
            Assert.Equal("machine-guid", machine.MachineID);
            // The default blacklist holds three sites, stored in this order.
            Assert.Equal(new[] { "facebook.com", "twitter.com", "youtube.com" }, child.blacklist.Select(b => b.url));
        }

        [Fact]
        public void MachineMovesToAnotherChildThenIsDeleted()
        {
            _service.SignUp("move@example.com");
            string first = AddChild("Ann");
            string second = AddChild("Bob");
            DataAccess.PostNewMachine(first, new ActiveDirectoryUser { Sid = "S-1-5-21-1002", MachineGuid = "g" });
            string machineId = Child(first).machines.Single().id;

            // PutMachine finds the existing machine by AlreadyRegisteredUserRestricionId and moves
            // it to the child given first, so the old child loses it.
            AftermathCombinedUser linked = new AftermathCombinedUser { AlreadyRegisteredUserRestricionId = machineId };
            Assert.Equal(HttpStatusCode.OK, DataAccess.PutMachine(Child(second), linked).StatusCode);
            Assert.Empty(Child(first).machines);
            Assert.Equal(machineId, Child(second).machines.Single().id);

            Assert.Equal(HttpStatusCode.OK, DataAccess.DeleteMachine(machineId).StatusCode);
            Assert.Empty(Child(second).machines);
            // Deleting the same id a second time gets NotFound, not OK.
            Assert.Equal(HttpStatusCode.NotFound, DataAccess.DeleteMachine(machineId).StatusCode);
        }

        [Fact]
        public void PostedBlacklistReplacesTheChildsList()
        {
            _service.SignUp("list@example.com");
            string childId = AddChild("Cat");
            DataAccess.PostBlacklist(childId, CommonRoutines.GetDefaultBlacklist());

            // Posting a list replaces the child's list instead of adding to it: the three default
            // sites become one, and the stored entry carries the child's id in user.
            DataAccess.PostBlacklist(childId, new[] { new Blacklist("example.org") }.ToList());

            Blacklist site = Assert.Single(Child(childId).blacklist);
            Assert.Equal("example.org", site.url);
            Assert.Equal(childId, site.user);
        }

        [Fact]
        public void ErrorIsPostedToTheServiceElseWrittenToTheLogFile()
        {
            _service.SignUp("errors@example.com");
            // While the service is up, LogError posts the exception message and the custom text,
            // which the server keeps in Errors.
            ErrorLogging.LogError(new InvalidOperationException("posted error"), "Test post");
            Assert.Contains(_service.Server.Errors, e => (string)e["Message"] == "posted error" && (string)e["CustomMessage"] == "Test post");

            if (File.Exists(FileLogger.LogFilename))
            {
                File.Delete(FileLogger.LogFilename);
            }
            // A port that FreePort has just released has nothing listening on it, so the post
            // fails and LogError writes to the log file instead; later tests call SignUp, which
            // resets API_ADDRESS.
            GlobalVariables.API_ADDRESS = "http://127.0.0.1:" + ServiceFixture.FreePort() + "/api";
            ErrorLogging.LogError(new InvalidOperationException("service down error"), "Test file");
            Assert.Contains("service down error", File.ReadAllText(FileLogger.LogFilename));
            Assert.DoesNotContain(_service.Server.Errors, e => (string)e["Message"] == "service down error");

            // with no exception there is nothing to post, but the file still tells of it
            ErrorLogging.LogError(null, "Test null");
            Assert.Contains("Ex is Null", File.ReadAllText(FileLogger.LogFilename));
        }
    }
}
