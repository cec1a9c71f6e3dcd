/*
 * Holds one whitelist entry as four unvalidated strings: user id, url, host and id.
 */
namespace AftermathClient.Business
{
    public class WhitelistItem
    {
        public string userID { get; set; }
        public string url { get; set; }
        public string host { get; set; }
        public string id { get; set; }
        public WhitelistItem() { }
    }
}
