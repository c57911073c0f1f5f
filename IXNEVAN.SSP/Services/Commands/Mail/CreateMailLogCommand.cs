/*
 * Message describing a mail to be logged against a ticket and a process identifier. Three
 * constructors cover an optional sender and an optional display name. All other fields are set by
 * every constructor, and the properties stay settable afterwards.
 */
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;
using System.Linq;

namespace IXNEVAN.SSP.Services.Commands.Mail
{
    public class CreateMailLogCommand
    {
        /// <summary>
        /// From and DisplayName stay null here, so a consumer must allow for a missing sender.
        /// </summary>
        public CreateMailLogCommand(string processGuid, string[] to, string subject, string body, long ticketId, int testMode)
        {
            ProcessGuid = processGuid;
            To = to;
            Subject = subject;
            Body = body;
            TicketId = ticketId;
            this.testMode = testMode;
        }

        /// <summary>
        /// DisplayName stays null; only the sender address is given.
        /// </summary>
        public CreateMailLogCommand(string processGuid, string from, string[] to, string subject, string body, long ticketId, int testMode)
        {
            ProcessGuid = processGuid;
            From = from;
            To = to;
            Subject = subject;
            Body = body;
            TicketId = ticketId;
            this.testMode = testMode;
        }

        /// <summary>
        /// The only constructor that fills every property.
        /// </summary>
        public CreateMailLogCommand(string processGuid, string from, string displayName, string[] to, string subject, string body, long ticketId, int testMode)
        {
            ProcessGuid = processGuid;
            From = from;
            DisplayName = displayName;
            To = to;
            Subject = subject;
            Body = body;
            TicketId = ticketId;
            this.testMode = testMode;
        }

        public string From { get; set; }
        public string ProcessGuid { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// The array reference is stored as given, with no null or empty check and no copy.
        /// </summary>
        public string[] To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public long TicketId { get; set; }
        public int testMode { get; set; }
    }
}
