using System.Collections.Generic;

namespace AftermathClient.Business
{
    /// <summary>
    /// One child of the subscriber as the service sends it: the child, its restricted sites and the
    /// Windows accounts (machines) linked to it.
    /// </summary>
    public class User
    {
        public User2 user { get; set; }
        public List<Blacklist> blacklist { get; set; }
        public List<Machine> machines { get; set; }
        public bool IsChecked { get; set; }
    }
}
