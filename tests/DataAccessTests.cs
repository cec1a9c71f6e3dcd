using System.Linq;
using System.Net;
using AftermathClient.Business;
using AftermathClient.HelperClasses;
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

        [Fact]
        public void SignUpThenLogIn()
        {
            SubscriberInfo registered = _service.SignUp("login@example.com");
            Assert.Equal(HttpStatusCode.OK, registered.StatusCode);

            SubscriberInfo info = DataAccess.GetSubsciberInfo("login@example.com", "secret");
            Assert.Equal(HttpStatusCode.OK, info.StatusCode);
            Assert.Equal(registered.Token, info.Token);
            Assert.Equal(registered.SubsrciberId, info.SubsrciberId);
        }
    }
}
