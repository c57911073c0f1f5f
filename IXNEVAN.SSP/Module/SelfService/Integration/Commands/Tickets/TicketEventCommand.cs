/*
 * Carries a named event for a ticket id plus a tenant key; unlike TaskEventCommand, it names no
 * task.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Tickets
{
    public class TicketEventCommand
    {
        public TicketEventCommand(long id, string eventName, string tenantKey)
        {
            Id = id;
            EventName = eventName;
            TenantKey = tenantKey;
        }

        public string EventName { get; set; }
        public string TenantKey { get; set; }
        public long Id { get; set; }
    }
}
