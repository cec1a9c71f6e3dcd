/*
 * A plain data record for one logged error, all strings: exception details (message, source, stack
 * trace, target site, inner exception) plus subscriber, computer, custom message and time.
 */
namespace AftermathClient.Business
{
    public class AftermathErrorLog
    {
        public string SubscriberId { get; set; }
        public string CustomMessage { get; set; }
        public string InnerException { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
        public string StackTrace { get; set; }
        public string TimeOfError { get; set; }
        public string TargetSite { get; set; }
        public string ComputerName { get; set; }
        public string CompleteMessage { get; set; }
    }
}
