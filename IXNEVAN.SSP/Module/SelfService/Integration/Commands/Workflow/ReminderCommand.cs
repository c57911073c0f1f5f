/*
 * Message carrying a task id and a reminder type string; both are set by the constructor and
 * remain writable.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow
{
    public class ReminderCommand
    {
        public ReminderCommand(long taskId, string reminderType)
        {
            TaskId = taskId;
            ReminderType = reminderType;
        }

        public long TaskId
        {
            get;
            set;
        } 

        public string ReminderType
        {
            get;
            set;
        }
    }
}
