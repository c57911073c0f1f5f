/*
 * Message carrying PowerShell command text together with the ticket id, process guid and JSON
 * payload it belongs to.
 */
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.AutomationPowerShell
{
    public class PowerShellCommand
    {
        /// <summary>
        /// The three trailing arguments are all strings, so swapping json, processGuid or
        /// powerShellCmd still compiles; follow the parameter order exactly.
        /// </summary>
        public PowerShellCommand(long ticketId, string json, string processGuid, string powerShellCmd)
        {
            Json = json;
            PowerShellCmd = powerShellCmd;
            TicketId = ticketId;
            ProcessGuid = processGuid;
        }

        public string PowerShellCmd
        {
            get;
            set;
        }

        public long TicketId
        {
            get;
            set;
        }

        public string ProcessGuid
        {
            get;
            set;
        }

        public string Json
        {
            get;
            set;
        }
    }
}
