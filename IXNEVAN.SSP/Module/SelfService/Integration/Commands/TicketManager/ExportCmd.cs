/*
 * Export request and its reply: ExportCmd carries only an integer test mode, and ExportResult
 * returns a Ticket with an OK, NotFound or Error status.
 */
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager
{
    public class ExportCmd
    {
        public ExportCmd(int testMode)
        {
            TestMode = testMode;
        }

        public int TestMode { get; set; }
    }

    public class ExportResult
    {
        public ExportResult(Ticket ticket, StatusEnum status)
        {
            Ticket = ticket;
            Status = status;
        }

        public Ticket Ticket { get; set; }

        public StatusEnum Status { get; set; }

        /// <summary>
        /// Values 0, 1 and 2 match the status numbering of QuerySecurityGroupResult and
        /// LoadScheduledObjectResponse.
        /// </summary>
        public enum StatusEnum
        {
            OK = 0,
            NotFound = 1,
            Error = 2,
        }
    }
}
