using System;
using System.Net;
using System.Net.Sockets;
using AftermathApi;
using AftermathClient;
using AftermathClient.Business;
using AftermathClient.HelperClasses;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AftermathClient.Tests
{
    /// <summary>
    /// Starts the service stand-in on a free port and points the client at it.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public ApiServer Server { get; private set; }
        public int Port { get; private set; }

        public ServiceFixture()
        {
            Port = FreePort();
            Server = new ApiServer(Port);
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Points the client at the stand-in and signs a new subscriber up, as Registration does.
        /// </summary>
        public SubscriberInfo SignUp(string email)
        {
            GlobalVariables.API_DOMAIN = "127.0.0.1";
            GlobalVariables.API_ADDRESS = "http://127.0.0.1:" + Port + "/api";
            GlobalVariables.API_CHALLENGE_PAGE = "127.0.0.1:" + Port + "/challenge/";
            GlobalVariables.CurrentLoggedOnUser = null;
            GlobalVariables.SubscriberInfo = DataAccess.PostNewSubscriber(new NewSubscriber { FirstName = "Pat", Surname = "Parent", Email = email, Password = "secret", Tel = "555" });
            return GlobalVariables.SubscriberInfo;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
