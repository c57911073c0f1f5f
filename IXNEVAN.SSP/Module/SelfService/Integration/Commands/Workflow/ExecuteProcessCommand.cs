/*
 * Names a ticket, a process by string identifier and a tenant key; PreviousTaskId is nullable, so
 * null can be passed where there is no earlier task.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow
{
    public class ExecuteProcessCommand
    {
        public ExecuteProcessCommand(long ticketId, long? previousTaskId, string processGuid, string tenantKey)
        {
            ProcessGuid = processGuid;
            TicketId = ticketId;
            PreviousTaskId = previousTaskId;
            TenantKey = tenantKey;
        }
        public long TicketId { get; set; }
        public long? PreviousTaskId { get; set; }
        public string ProcessGuid { get; set; }
        public string TenantKey { get; set; }
    }
}
