/*
 * Message pairing a Ticket with a From string, both set by the constructor and writable
 * afterwards.
 */
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager
{
    public class CheckTicketCmd
    {
        public CheckTicketCmd(Ticket ticket, string from)
        {
            Ticket = ticket;
            From = from;
        }

        public Ticket Ticket { get; set; }

        public string From { get; set; }
    }
}
