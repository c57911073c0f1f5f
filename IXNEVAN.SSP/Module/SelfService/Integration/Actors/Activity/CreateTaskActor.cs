using System;
using System.Linq;
using Akka.Actor;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Activity;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Services.JavaScript;
using IXNEVAN.SSP.Module.SelfService.Services.Task;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Activity
{
    /// <summary>
    /// Creates the task of a workflow step (task, custom or approval) for the step's users; the workflow pauses until it is done.
    /// </summary>
    public class CreateTaskActor : ReceiveActor
    {
        public const string CONST_NAME = "CreateTaskActor";

        private readonly ITaskService _taskService;
        private readonly IJavaScriptService _javaScriptService;

        public CreateTaskActor(ITaskService taskService, IJavaScriptService javaScriptService)
        {
            _taskService = taskService;
            _javaScriptService = javaScriptService;

            // A "custom" activity becomes an automated task and any other CreateTaskCommand
            // becomes a user task. Approvals always become UserApproval tasks. The sender always
            // gets a CreateTaskResult back, even when creation fails.
            Receive<CreateTaskCommand>(cmd => Sender.Tell(CreateTask(cmd.TicketId, cmd.Json, cmd.Activity,
                cmd.Activity.ActivityType == "custom" ? TaskTypeEnum.AutomatedTask : TaskTypeEnum.UserTask), Self));
            Receive<CreateApprovalCommand>(cmd => Sender.Tell(CreateTask(cmd.TicketId, cmd.Json, cmd.Activity, TaskTypeEnum.UserApproval), Self));
        }

        private CreateTaskResult CreateTask(long ticketId, string json, WorkflowProcessModel activity, TaskTypeEnum taskType)
        {
            try
            {
                var task = new global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Task
                {
                    TickeId = ticketId,
                    EventName = activity.EventName,
                    Title = activity.title,
                    TaskKey = activity.key,
                    AssignedTo = string.Join(";", activity.users.SelectMany(to => JavaScriptHelper.ProcessTo(_javaScriptService, to, json))),
                    StartDate = DateTime.Now,
                    Status = TaskStatusEnum.Open,
                    TaskType = taskType,
                    WorkflowState = activity.guid,
                    RequireValidation = activity.RequireValidation,
                    Approve = activity.approve,
                    Reject = activity.reject
                };
                task.SetRulesFromList(activity.rules);

                // The saved task is kept because its Id goes into the reply.
                task = _taskService.SaveTask(task);

                // "pause" makes the workflow wait for the task. Any exception instead replies with
                // a null id and "error".
                return new CreateTaskResult(task.Id, "pause");
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in CreateTaskActor", ex);

                return new CreateTaskResult(null, "error");
            }
        }
    }
}
