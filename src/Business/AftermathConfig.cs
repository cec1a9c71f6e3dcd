/*
 * Holds subscription, token, prefix, host and API address strings as public fields.
 */
namespace AftermathClient.Business {
    public class AftermathConfig {
        public string subscriptionId;
        public string token;
        public string prefix;
        public string host;
        public string apiAddress;
    }
}
