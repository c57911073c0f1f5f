/*
 * Message carrying a numeric ticket id and a string Guid; both are set by the constructor and stay
 * writable afterwards.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Activity
{
    public class ContinueProcessCommand
    {
        public ContinueProcessCommand(long ticketId, string guid)
        {
            TicketId = ticketId;
            Guid = guid;
        }

        public long TicketId
        {
            get;
            set;
        }

        public string Guid
        {
            get;
            set;
        }       
    }
}
