/*
 * Message for creating a mail task for a ticket, bundling the ticket id, a JSON payload, the
 * WorkflowProcessModel activity and a document type, all set in the constructor and writable
 * afterwards.
 */
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Activity
{
    public class CreateMailTaskCommand
    {
        public CreateMailTaskCommand(long ticketId, string json, WorkflowProcessModel activity, string documentType)
        {
            TicketId = ticketId;
            Json = json;
            Activity = activity;
            DocumentType = documentType;
        }

        public long TicketId
        {
            get;
            set;
        }

        public WorkflowProcessModel Activity
        {
            get;
            set;
        }

        public string Json
        {
            get;
            set;
        }    
        
        public string DocumentType
        {
            get;
            set;
        }
    }
}
