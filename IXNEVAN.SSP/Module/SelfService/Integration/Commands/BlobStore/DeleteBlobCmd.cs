/*
 * Message naming a blob to delete by collection and term for a ticket; the constructor takes
 * collection before term, and both are strings, so a swap goes unnoticed.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.BlobStore
{
    public class DeleteBlobCmd
    {
        public DeleteBlobCmd(long ticketId, string collection, string term)
        {
            TicketId = ticketId;
            Term = term;
            Collection = collection;
        }
        public string Term
        {
            get;
            set;
        }

        public long TicketId
        {
            get;
            set;
        }

        public string Collection
        {
            get;
            set;
        }
    }
}
