/*
 * Message asking to update a ticket from a JSON string within a workflow activity, with a test
 * mode value. The constructor never sets TaskId, so it stays 0 unless a caller assigns it
 * afterwards.
 */
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;
using Newtonsoft.Json;

namespace IXNEVAN.SSP.Services.Commands.UpdateTicket
{
    public class UpdateTicketCommand
    {
        public UpdateTicketCommand(long ticketId, string json, WorkflowProcessModel activity, int testMode)
        {
            TicketId = ticketId;
            Json = json;
            Activity = activity;
            this.testMode = testMode;
        }

        public long TicketId { set; get; }

        /// <summary>
        /// Defaults to 0, because no constructor parameter feeds it.
        /// </summary>
        public long TaskId { set; get; }
        public WorkflowProcessModel Activity { set; get; }

        public string Json { get; set; }
        public int testMode { set; get; }
    }
}
