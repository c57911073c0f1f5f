/*
 * Mail notification messages: one carries a ticket's JSON together with two workflow process
 * models and a test mode, and the other carries an id, JSON, an event type and a service name.
 */
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Mail
{
    public class MailNotificationCommand
    {
        public MailNotificationCommand(long ticketId, string json, WorkflowProcessModel activity, WorkflowProcessModel parent, int testMode)
        {
            TicketId = ticketId;
            Json = json;
            Activity = activity;
            Parent = parent;
            // this. is required because the parameter has the same name as the property.
            this.testMode = testMode;
        }
        public long TicketId { get; set; }
        public int testMode { get; set; }

        public WorkflowProcessModel Activity { get; set; }

        public WorkflowProcessModel Parent { get; set; }

        public string Json { get; set; }
    }

    public class MailNotificationEventCommand
    {
        /// <summary>
        /// The values are explicit and not contiguous, 1 to 6 and then 99 and 100. No member equals
        /// 0, so a default EventTypeEnum is an unnamed value, and casting any int yields an enum
        /// value without checking that it is declared.
        /// </summary>
        public enum EventTypeEnum
        {
            manager_completion = 1,
            registration_done = 2,
            it_done = 3,
            payroll_done = 4,
            hr_done = 5,
            account_created = 6,
            undefined = 99,
            manager_completion_transfer = 100,
        }

        public MailNotificationEventCommand(long id, string json, EventTypeEnum eventType, string serviceName)
        {
            Id = id;
            Json = json;
            EventType = eventType;
            ServiceName = serviceName;
        }

        public long Id { get; set; }
        public EventTypeEnum EventType { get; set; }
        public string Json { get; set; }
        public string ServiceName { get; set; }

    }

}
