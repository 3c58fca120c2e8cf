/*
 * Pairs a raw event log message with its resolved title and domain name, and derives a combined
 * numeric id.
 */
namespace RobotStudio.Services.RobApi.Retained
{
    public class RobRetainedEventLogMessage
    {
        internal RobRetainedEventLogMessage(RobEventLogMessage msg, string title, string domainName)
        {
            this.Message = msg;
            this.Title = title;
            this.DomainName = domainName;
        }

        public RobEventLogMessage Message { get; private set; }

        /// <summary>
        /// Domain 1 with number 234 gives 10234; this stays unique only while Number is below
        /// 10000.
        /// </summary>
        public int Id { get { return Message.Domain*10000 + Message.Number; } }

        public string Title { get; private set; }

        public string DomainName { get; private set;}
    }
}
