/*
 * Defines plain message classes for workflow activity steps. There are results of account and
 * employment-id creation that carry ticket, task, status and tenant key, and task and approval
 * requests that pair a ticket with JSON and an activity model. The task and approval results carry
 * an optional task id, activity creation is typed by an enum, and there is an outgoing message
 * request. Each constructor only copies its arguments into settable properties, with no checks, so
 * null strings pass through. ReadMsgInCommand carries no data, so its type alone conveys the
 * request.
 */
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Activity
{
    public class AccountCreationResultCommand
    {
        /// <summary>
        /// Stores all nine arguments as given. IntStatus and CmdType are plain ints, so any value
        /// is accepted and the code that reads them decides their meaning.
        /// </summary>
        public AccountCreationResultCommand(long ticketId, long taskId, string userName, string email, string pwd, int intStatus, string errorMessage, int cmdType,string tenantKey)
        {
            this.TicketId = ticketId;
            TaskId = taskId;
            UserName = userName;
            Email = email;
            Pwd = pwd;
            IntStatus = intStatus;
            ErrorMessage = errorMessage;
            CmdType = cmdType;
            TenantKey = tenantKey;
        }
        public long TicketId { get; set; }
        public long TaskId { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Pwd { get; set; }
        public int IntStatus { get; set; }
        public int CmdType { get; set; }
        public string ErrorMessage { get; set; }
        public string TenantKey { get; set; }
    }

    /// <summary>
    /// Carries the same ticket, task, status, error and tenant fields as the account result, but no
    /// user or credential data.
    /// </summary>
    public class CreateEmploymentIdCommand
    {
        public CreateEmploymentIdCommand(long ticketId, long taskId, int intStatus, string errorMessage, string tenantKey)
        {
            this.TicketId = ticketId;
            this.TaskId = taskId;
            IntStatus = intStatus;
            ErrorMessage = errorMessage;
            TenantKey = tenantKey;
        }
        public long TicketId { get; set; }
        public long TaskId { get; set; }
        public int IntStatus { get; set; }
        public string ErrorMessage { get; set; }
        public string TenantKey { get; set; }
    }
    public class CreateTaskResult
    {
        /// <summary>
        /// TaskId is nullable, so a result may report Result text while holding no task id.
        /// </summary>
        public CreateTaskResult(long? taskId, String result)
        {
            TaskId = taskId;
            Result = result;
        }
        public long? TaskId { get; set; }
        public string Result { get; set; }
    }
    public class CreateApprovalResult
    {
        public CreateApprovalResult(long? taskId, String result)
        {
            TaskId = taskId;
            Result = result;
        }
        public long? TaskId { get; set; }
        public string Result { get; set; }
    }


    public class CreateApprovalCommand
    {
        /// <summary>
        /// Pairs a ticket with a JSON payload and the activity model it belongs to.
        /// CreateTaskCommand below has the same shape.
        /// </summary>
        public CreateApprovalCommand(long ticketId, string json, WorkflowProcessModel activity)
        {
            TicketId = ticketId;
            this.Json = json;
            this.Activity = activity;
        }
        public long TicketId { get; set; }
        public WorkflowProcessModel Activity { get; set; }
        public string Json { get; set; }
    }


    public class CreateTaskCommand
    {
        public CreateTaskCommand(long ticketId, string json, WorkflowProcessModel activity)
        {
            TicketId = ticketId;
            this.Json = json;
            this.Activity = activity;
        }

        public long TicketId { get; set; }
        public WorkflowProcessModel Activity { get; set; }
        public string Json { get; set; }
    }


    /// <summary>
    /// Internal, so only this assembly can build it. Unlike the public commands, it names the step
    /// by ActivityTypeEnum and a service name.
    /// </summary>
    internal class CreateActivitiesCommand
    {
        /// <summary>
        /// Values are explicit: 1 to 6 for steps, 99 for Undefined and 100 for
        /// ManagerCompletionTransfer. Numeric casts and stored values therefore stay stable if
        /// members are reordered.
        /// </summary>
        public enum ActivityTypeEnum
        {
            ManagerCompletion = 1,
            RegistrationDone = 2,
            ItDone = 3,
            PayrollDone = 4,
            HrDone = 5,
            AccountCreated = 6,
          
            Undefined = 99,
            ManagerCompletionTransfer = 100
        };
        public CreateActivitiesCommand(long id, string json, ActivityTypeEnum activityType, string serviceName)
        {
            Id = id;
            ActivityType = activityType;
            Json = json;
            ServiceName = serviceName;
        }
        public long Id { get; set; }
        public ActivityTypeEnum ActivityType { get; set; }
        public string Json { get; set; }

        public string ServiceName { get; set; }
    }


    public class CreateMsgOutCommand
    {
        /// <summary>
        /// Constructor order is id, manager, json, which differs from the property order, so
        /// positional callers must follow the parameter order.
        /// </summary>
        public CreateMsgOutCommand(long id, string manager, string json)
        {
             Id = id;
            Json = json;
            Manager = manager;
        }
        public string Json { get; set; }
        public string Manager{ get; set; }
        public long Id { get; set; }
    }
    public class ReadMsgInCommand
    {
        public ReadMsgInCommand()
        {

        }

        
    }
}
