/*
 * Names a ticket, a process identifier string and a tenant key; unlike ExecuteProcessCommand, it
 * carries no previous task id.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow
{
    public class ReplayProcessCommand
    {
        public ReplayProcessCommand(long ticketId, string processGuid, string tenantKey)
        {
            TenantKey = tenantKey;
            ProcessGuid = processGuid;
            TicketId = ticketId; 
        }

        public long TicketId { get; set; }
        public string ProcessGuid { get; set; }
        public string TenantKey { get; set; }
    }
}
