/*
 * Message pairing a ticket id with the workflow activity to wait on. It carries no duration or
 * condition of its own.
 */
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;

namespace IXNEVAN.SSP.Services.Commands.Wait
{
    public class WaitCommand
    {
        public WaitCommand(long ticketId, WorkflowProcessModel activity)
        {
            TicketId = ticketId;
            Activity = activity;
        }

        public long TicketId { get; set; }

        public WorkflowProcessModel Activity { get; set; }
    }
}
