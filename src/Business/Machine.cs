/*
 * Carries one machine record's identifiers, restriction, owning user and remaining time, all as
 * strings.
 */
namespace AftermathClient.Business {
    public class Machine {
        public string id { get; set; }
        public string MachineID { get; set; }
        public string MachineUserID { get; set; }
        public string Restrict { get; set; }
        public string UserID { get; set; }
        public string timeLeft { get; set; }

    }
}
