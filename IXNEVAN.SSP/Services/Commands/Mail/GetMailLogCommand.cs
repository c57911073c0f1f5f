/*
 * Message asking for one mail log entry, identified by a ticket id and an int log id.
 */
namespace IXNEVAN.SSP.Services.Commands.Mail
{
    public class GetMailLogCommand
    {
        public long TicketId { get; set; }
        public int LogId { get; set; }

        public GetMailLogCommand(long ticketId, int logId)
        {
            TicketId = ticketId;
            LogId = logId;
        }
    }
}
