/*
 * Requests deletion in a file collection for one ticket, narrowed by a term string; all three
 * values are stored as given.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore
{
    public class DeleteFileCmd
    {
        public DeleteFileCmd( long ticketId , String collection, String term )
        {
              TicketId = ticketId;
              Term = term;
              Collection = collection;
        }
        public String Term { get; set; }
        
        public long TicketId { get; set; }
        public String Collection { get; set; }
    }
}
