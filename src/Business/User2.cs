/*
 * Describes a user record whose display text and picture are derived rather than stored.
 * ListDisplayName joins FirstName and YearOfBirth. ChildImageString and ChildImage pick a resource
 * path or bitmap from Gender. Their setters keep a private copy that the getters never read, so
 * assigned values do not change what is returned.
 */
using System;
using System.Drawing;
using AftermathClient.HelperClasses;
using AftermathClient.Properties;
using Newtonsoft.Json;

namespace AftermathClient.Business {
    public class User2 {
        private string _listDisplayName;

        private string _childImageString;
        private Image _childImage;

        public string id { get; set; }
        public object LastSeen { get; set; }
        public string Subscriber { get; set; }
        public object Monitored { get; set; }
        public string YearOfBirth { get; set; }

        private string _gender;
        public string Gender {
            get { return _gender; }
            set {
                if (_gender != value) {
                    _gender = value;
                }
            }
        }

        public object School { get; set; }
        public object Teacher { get; set; }
        public string Level { get; set; }
        public string TimeAvail { get; set; }
        public string FirstName { get; set; }
        /// <summary>
        /// Example: FirstName "Ann" and YearOfBirth "2012" give "Ann, Born 2012", and null parts
        /// become empty text.
        /// </summary>
        public string ListDisplayName {
            get {
                return FirstName + ", Born " + YearOfBirth;
            }

            set {
                if (_listDisplayName != value) {
                    _listDisplayName = value;
                }
            }
        }

        public string ChildImageString {
            get {
                // Only "M" is compared ignoring case, so "m" maps to the boy image while "f" falls
                // through to null.
                if (string.Equals(Gender, "M", StringComparison.OrdinalIgnoreCase)) {
                    return "/AftermathClient;component/Images/headshot_boy.png";
                }
                if (Gender == "F") {
                    return "/AftermathClient;component/Images/headshot_girl.png";
                }
                return null;
            }

            set {
                if (_childImageString != value) {
                    _childImageString = value;
                }
            }
        }

        // a picture of the client's own, never sent to the service
        [JsonIgnore]
        public Image ChildImage {
            // Unlike ChildImageString, both checks here are case-sensitive, so "m" or "f" yield
            // null. The bitmaps come from the project resources.
            get {
                if (Gender == "M") {
                    return Resources.headshot_boy;
                }
                if (Gender == "F") {
                    return Resources.headshot_girl;
                }
                return null;
            }

            set {
                if (_childImage != value) {
                    _childImage = value;
                }
            }
        }
    }

}
