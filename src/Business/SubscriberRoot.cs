/*
 * Plain data holders without logic: SubscriberRoot pairs a subscriber, users and version with a
 * call's HTTP status, error text and token, while SubscriberInfo holds a token, id, error text and
 * status.
 */
using System.Collections.Generic;
using System.Net;


namespace AftermathClient.Business
{
    public class SubscriberRoot
    {
        public Subscriber subscriber { get; set; }
        public List<User> users { get; set; }
        public string version { get; set; }
        /// <summary>
        /// The property shares its type's name, which C# allows.
        /// </summary>
        public HttpStatusCode HttpStatusCode { get; set; }
        public string HttpErrorMessage { get; set; }
        public string Token { get; set; }

        public SubscriberRoot()
        {
        }
    }

    public class SubscriberInfo
    {
        public string Token { get; set; }
        public string SubsrciberId { get; set; }
        public string ErrorMessage { get; set; }
        public HttpStatusCode StatusCode { get; set; }

        public SubscriberInfo()
        {
        }
    }
}
