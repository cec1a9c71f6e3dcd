/*
 * Checks the static helpers of CommonRoutines one rule at a time: which domains a parent may
 * restrict, which email addresses pass, how a listed site is matched to a requested host, that the
 * subscriber config file reads back what was written, and that a dev.config file beside the test
 * binaries points the client at another service. The config tests write real files and delete them
 * in finally blocks, so a failed assertion leaves no file behind to change later runs.
 */
using System;
using System.IO;
using AftermathClient.Business;
using AftermathClient.HelperClasses;
using Xunit;

namespace AftermathClient.Tests
{
    public class CommonRoutinesTests
    {
        [Fact]
        public void RestrictedSiteMustBeABareDomainOtherThanTheService()
        {
            Assert.True(CommonRoutines.IsValidDomainName("facebook.com"));
            Assert.True(CommonRoutines.IsValidDomainName("example.co"));
            // A leading www is refused, as are a one-letter last part, a bare name with no dot, a
            // name with a space, and service.example, the live service's own domain as the dev
            // config test shows.
            Assert.False(CommonRoutines.IsValidDomainName("www.facebook.com"));
            Assert.False(CommonRoutines.IsValidDomainName("service.example"));
            Assert.False(CommonRoutines.IsValidDomainName("example.c"));
            Assert.False(CommonRoutines.IsValidDomainName("localhost"));
            Assert.False(CommonRoutines.IsValidDomainName("bad domain.com"));
        }

        [Fact]
        public void EmailMustHaveAUserAndADomain()
        {
            Assert.True(CommonRoutines.CheckEmail("pat.parent@example.com"));
            // An address passes only with a user, an @ and a domain that has a dot in it; the
            // empty string fails.
            Assert.False(CommonRoutines.CheckEmail("pat.parent@example"));
            Assert.False(CommonRoutines.CheckEmail("example.com"));
            Assert.False(CommonRoutines.CheckEmail(""));
        }

        [Fact]
        public void ListedSiteMatchesWithOrWithoutWww()
        {
            Assert.True(CommonRoutines.HostIsAMatch(new Blacklist("twitter.com"), "twitter.com"));
            Assert.True(CommonRoutines.HostIsAMatch(new Blacklist("twitter.com"), "www.twitter.com"));
            Assert.True(CommonRoutines.HostIsAMatch(new Blacklist("www.twitter.com"), "twitter.com"));
            // A leading www is ignored on either side, but any other subdomain, such as mobile,
            // does not match the listed site.
            Assert.False(CommonRoutines.HostIsAMatch(new Blacklist("twitter.com"), "mobile.twitter.com"));
        }

        [Fact]
        public void WrittenConfigReadsBack()
        {
            try
            {
                GlobalVariables.SubscriberInfo = new SubscriberInfo { SubsrciberId = "42", Token = "token-42" };
                CommonRoutines.CreateCommonApplicationDataConfigFile();

                SubscriberInfo read = CommonRoutines.GetConfigData();
                Assert.Equal("42", read.SubsrciberId);
                Assert.Equal("token-42", read.Token);

                // A file that does not parse as a config makes GetConfigData return null instead
                // of throwing, and after the delete below a missing file does the same.
                File.WriteAllText(GlobalVariables.ConfigFilename, "not a config");
                Assert.Null(CommonRoutines.GetConfigData());
            }
            finally
            {
                File.Delete(GlobalVariables.ConfigFilename);
            }
            Assert.Null(CommonRoutines.GetConfigData());
        }

        [Fact]
        public void DevConfigPointsTheClientAtAnotherService()
        {
            string devConfig = Path.Combine(AppContext.BaseDirectory, "dev.config");
            try
            {
                File.WriteAllText(devConfig, "<AftermathConfig><host>127.0.0.1</host><apiAddress>127.0.0.1:5080</apiAddress></AftermathConfig>");
                CommonRoutines.SetupServerDetails();
                // The host element becomes API_DOMAIN, while apiAddress becomes a plain http URL
                // ending in /api and a challenge path ending in /challenge/.
                Assert.True(GlobalVariables.InDevMode);
                Assert.Equal("127.0.0.1", GlobalVariables.API_DOMAIN);
                Assert.Equal("http://127.0.0.1:5080/api", GlobalVariables.API_ADDRESS);
                Assert.Equal("127.0.0.1:5080/challenge/", GlobalVariables.API_CHALLENGE_PAGE);

                // without a host the config is refused and the live service is used
                File.WriteAllText(devConfig, "<AftermathConfig><apiAddress>127.0.0.1:5080</apiAddress></AftermathConfig>");
                CommonRoutines.SetupServerDetails();
                Assert.False(GlobalVariables.InDevMode);
                Assert.Equal("https://service.example/api", GlobalVariables.API_ADDRESS);
            }
            finally
            {
                File.Delete(devConfig);
            }
        }
    }
}
