/*
 * Carries a ticket id, a task id, a process identifier and a tenant key; ticketId and taskId are
 * adjacent longs, so swapped arguments compile unnoticed.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow
{
    public class TaskCompletedCommand
    {
        public TaskCompletedCommand(long ticketId, long taskId, string processGuid, string tenantKey)
        {
            TicketId = ticketId;
            TaskId = taskId;
            ProcessGuid = processGuid;
            TenantKey = tenantKey;
        }
        public long TicketId { get; set; }
        public long TaskId { get; set; }
        public string ProcessGuid { get; set; }
        public string TenantKey { get; set; }
    }
}
