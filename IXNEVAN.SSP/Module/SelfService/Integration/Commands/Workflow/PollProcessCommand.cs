/*
 * Pairs a ticket id with a workflow state; the constructor fills both, and both stay writable
 * afterward.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow
{
    class PollProcessCommand
    {
        private PollProcessCommand(Int64 ticketId, string workflowState)
        {
            this.TicketId = ticketId;
            this.WorkflowState = workflowState;
        }

        public Int64 TicketId { get; set; }
        public String WorkflowState { get; set; }
    }
}
