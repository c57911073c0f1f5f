/*
 * Two mail messages keyed by ticket: one names a ticket and an int log id, matching the type of
 * LogItem.Id, and the other carries the JSON payload, receiver, test mode and process identifier.
 */
using IXNEVAN.SSP.Module.SelfService.Integration.Model;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Mail
{
    public class ResendMailMessageCommand2
    {
        public ResendMailMessageCommand2(long ticketId, int logId)
        {
            TicketId = ticketId;
            LogId = logId;
        }
        public long TicketId { get; set; }
        public int LogId { get; set; }
    }

    public class CreateMailMessageCommand2
    {
        public CreateMailMessageCommand2(string processGuid, long ticketId, string json, MailReceiver mailReceiver, int testMode)
        {
            TicketId = ticketId;
            Json = json;
            MailReceiver = mailReceiver;
            // The parameter and the property are both named testMode, so this. is needed; without
            // it the parameter would be assigned to itself and the property would stay 0.
            this.testMode = testMode;
            ProcessGuid = processGuid;
        }
        public long TicketId { get; set; }
        public string Json { get; set; }
        public int testMode { get; set; }
        public MailReceiver MailReceiver { get; set; }
        public string ProcessGuid { get; set; }

    }
}
