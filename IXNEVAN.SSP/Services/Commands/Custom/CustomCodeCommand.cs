/*
 * Message carrying what a custom code step needs: the ticket and task ids, a JSON string, the
 * workflow activity and a test mode value. All of them are set once by the constructor but stay
 * publicly settable.
 */
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;
using Newtonsoft.Json;

namespace IXNEVAN.SSP.Services.Commands.Custom
{
    public class CustomCodeCommand
    {
        public CustomCodeCommand(long ticketId, long taskId, string json, WorkflowProcessModel activity, int testMode)
        {
            TicketId = ticketId;
            TaskId = taskId;
            Json = json;
            Activity = activity;
            this.testMode = testMode;
        }

        public long TicketId { set; get; }

        public long TaskId { set; get; }
        public WorkflowProcessModel Activity { set; get; }

        /// <summary>
        /// Kept as raw text; nothing here parses or checks it.
        /// </summary>
        public string Json { get; set; }

        public int testMode { set; get; }
    }
}
