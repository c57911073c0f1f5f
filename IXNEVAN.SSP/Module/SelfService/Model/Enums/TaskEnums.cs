/*
 * Task status and task type codes with explicit values. Among the statuses, Rejected is 90, which
 * is below Completed at 100.
 */
namespace IXNEVAN.SSP.Module.SelfService.Model.Enums
{
    public enum TaskStatusEnum
    {
        Open = 10,
        Completed = 100,
        Approved = 110,
        Rejected = 90
    }

    public enum TaskTypeEnum
    {
        UserTask = 1,
        AutomatedTask = 2,
        UserApproval = 3
    }

}
