/*
 * Reply to a task deletion carrying the task id and an OK or Error status; there is no NotFound
 * value.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TaskManager
{
    public class DeleteTaskResult
    {
        public DeleteTaskResult(long id, StatusEnum status)
        {
            Id = id;
            Status = status;
        }

        public long Id { get; set; }

        public StatusEnum Status { get; set; }

        public enum StatusEnum
        {
            OK = 0,
            Error = 1,
        }
    }
}
