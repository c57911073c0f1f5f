/*
 * Request bodies that name an event to apply: TaskEventRequest targets a task within a ticket, and
 * TicketEventRequest targets a ticket along with a user name.
 */
namespace IXNEVAN.SSP.Module.SelfService.Model.Requests
{
    public class TaskEventRequest
    {
        public long TicketId { get; set; }
        public long TaskId { get; set; }
        public string TaskEvent { get; set; }
    }

    public class TicketEventRequest
    {
        public long TicketId { get; set; }
        public string TicketEvent { get; set; }
        public string Username { get; set; }
    }
}
