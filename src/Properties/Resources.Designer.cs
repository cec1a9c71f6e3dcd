namespace AftermathClient.Properties {
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   A strongly-typed resource class, for looking up the images and strings of Resources.resx.
    /// </summary>
    public class Resources {

        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new ResourceManager("AftermathClient.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all resource lookups using
        ///   this strongly typed resource class.
        /// </summary>
        public static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static Bitmap headshot_boy {
            get { return (Bitmap)ResourceManager.GetObject("headshot_boy", resourceCulture); }
        }

        public static Bitmap headshot_girl {
            get { return (Bitmap)ResourceManager.GetObject("headshot_girl", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Converting back is not implemented.
        /// </summary>
        public static string NotImplemented {
            get { return ResourceManager.GetString("NotImplemented", resourceCulture); }
        }

        public static Bitmap WindowsIcon {
            get { return (Bitmap)ResourceManager.GetObject("WindowsIcon", resourceCulture); }
        }
    }
}
