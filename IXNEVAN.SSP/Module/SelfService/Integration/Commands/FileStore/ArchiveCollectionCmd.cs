/*
 * Requests archiving of a collection for one ticket, given the ticket id and collection name,
 * stored without checks.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore
{
    public class ArchiveCollectionCmd
    {
        public ArchiveCollectionCmd( long ticketId, String collection)
        {
            TicketId = ticketId;
              Collection = collection;
        }
 
        public long TicketId { get; set; }
        public String Collection { get; set; }
    }
}
