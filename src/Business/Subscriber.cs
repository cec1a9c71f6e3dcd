/*
 * Holds a subscriber's account, address and subscription fields, several of them typed as object.
 * The string indexer checks a named field and returns an error message or null. Only "Email" is
 * checked, and Error always returns null.
 */
using AftermathClient.HelperClasses;

namespace AftermathClient.Business {
    public class Subscriber {
        public string id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public object State { get; set; }
        public string Country { get; set; }
        public string Zip { get; set; }
        public object Tel { get; set; }
        public string Password { get; set; }
        public object SubscriptionType { get; set; }
        public string SubscriberStatus { get; set; }
        public object AutoRenew { get; set; }
        public object ExipreDate { get; set; }
        public object ConfirmCode { get; set; }
        public object FastSpringRef { get; set; }
        public object FastSpringCustomerURL { get; set; }
        public string salt { get; set; }
        public string version { get; set; }

        public string Error {
            get { return null; }
        }

        /// <summary>
        /// For "Email", a null or empty value gives the mandatory message before any format check.
        /// A non-empty value fails only when CheckEmail returns false. Any other column name gives
        /// null.
        /// </summary>
        public string this[string columnName] {
            get {
                string result = null;
                if (columnName == "Email") {
                    if (string.IsNullOrEmpty(Email)) {
                        return "Email is mandatory.";
                    } else {
                        if (CommonRoutines.CheckEmail(Email) == false) {
                            return "Email format is not valid";
                        }
                    }

                }
                return result;
            }

        }
    }

}
