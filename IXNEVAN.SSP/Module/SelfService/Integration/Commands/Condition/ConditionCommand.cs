/*
 * Carries the inputs for a workflow condition check: process guid, ticket id, optional previous
 * task id, and the end and continue condition strings.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Condition
{
    public class ConditionCommand
    {
        /// <summary>
        /// PreviousTaskId is nullable, so a check can be requested with no preceding task id.
        /// </summary>
        public ConditionCommand(string processGuid, long ticketId, long? previousTaskId, string endCondition, string continueCondition)
        {
            TicketId = ticketId;
            EndCondition = endCondition;
            ContinueCondition = continueCondition;
            PreviousTaskId = previousTaskId;
            ProcessGuid = processGuid;
        }
        public string EndCondition { get; set; }
        public string ProcessGuid { get; set; }
        public string ContinueCondition { get; set; }
        public long TicketId { get; set; }
        public long? PreviousTaskId { get; set; }

    }
}
