/*
 * Pairs a workflow process model with another model held as its parent.
 */
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;

namespace IXNEVAN.SSP.Module.SelfService.Services.Workflow
{
    public class WorkflowProcessModelWithParent
    {
        public WorkflowProcessModel Process { get; set; }
        public WorkflowProcessModel Parent { get; set; }
    }
}
