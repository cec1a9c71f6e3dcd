/*
 * Holds one blacklisted URL with optional id and user strings; the constructor sets only url.
 */
namespace AftermathClient.Business
{
    public class Blacklist
    {
        public string id { get; set; }

        public string user { get; set; }
        public string url { get; set; }

        public Blacklist(string urlAddress)
        {
            this.url = urlAddress;
        }
    }
}
