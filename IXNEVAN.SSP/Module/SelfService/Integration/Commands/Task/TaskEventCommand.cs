/*
 * Carries a named event for a task within a ticket, plus a tenant key; the constructor takes
 * ticketId before taskId, and both are long, so swapped arguments compile unnoticed.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Task
{
    public class TaskEventCommand
    {
        public TaskEventCommand(long ticketId, long taskId, string eventName, string tenantKey)
        {
            TaskId = taskId;
            TicketId = ticketId;
            EventName = eventName;
            TenantKey = tenantKey;
        }

        public string EventName { get; set; }
        public long TicketId { get; set; }
        public long TaskId { get; set; }
        public string TenantKey { get; set; }
    }
    
}
