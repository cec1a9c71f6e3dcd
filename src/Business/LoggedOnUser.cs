using System.Collections.Generic;

namespace AftermathClient.Business
{
    /// <summary>
    /// The child linked to the Windows account that runs the client.
    /// </summary>
    public class LoggedOnUser
    {
        public string Name { get; set; }
        public string AftermathUserId { get; set; }
        public string Token { get; set; }
        public List<Blacklist> Blacklist { get; set; }
        public string WindowsUserName { get; set; }
    }
}
