/*
 * Lets callers read, save and act on workflow tasks by sending commands to Akka actors. Reads,
 * inserts and user lookups block on AskSync until the actor replies. Updates, permission grants,
 * ticket task-list updates and task events are sent with Tell and do not wait. An
 * approve/reject/other event is first written onto the stored task and then forwarded to the
 * ticket processor. Saving either overwrites an existing task or inserts a new one. Inserting also
 * grants write permissions to each assignee and to the configured admin user, and links the task
 * id to its ticket.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Exceptions;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Task;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TaskManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.UserManager;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using IXNEVAN.SSP.Module.SelfService.Services.Workflow;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Model.Models;
using AkkaHelper;

namespace IXNEVAN.SSP.Module.SelfService.Services.Task
{
    public class ActorTaskService : ITaskService
    {
        private readonly ITicketService _ticketService;
        private readonly IWorkflowService _workflowService;

        /// <summary>
        /// Read from the AdminUsername app setting in the constructor. It is the fallback user in
        /// GetByTicketId and always receives write permission on inserted tasks. A missing key
        /// leaves it null, because AppSettings returns null for absent keys.
        /// </summary>
        private string _admin = "";

        public ActorTaskService(ITicketService ticketService, IWorkflowService workflowService)
        {
            _admin = System.Configuration.ConfigurationManager.AppSettings["AdminUsername"];
            _ticketService = ticketService;
            _workflowService = workflowService;
        }

        public virtual void DeleteTask(long taskId, SharePointHeadersModel getSpRequestInfo)
        {
        }

        public virtual void GetTaskEvent(long ticketId, long taskId, string taskEvent, string tenantKey)
        {
            SendTaskEvent(ticketId, taskId, taskEvent, tenantKey);
        }

        /// <summary>
        /// Returns null whenever the ticket manager's reply status is not OK, so callers cannot
        /// tell a missing ticket from any other failure.
        /// </summary>
        private Model.Domain.Ticket GetTicketById(long id)
        {
            var ticketResult = StaticAkkaHelper.AskSync<LoadTicketResult>(
                 ActorSystemRefs.TicketManager,
                 new LoadTicketCmd(id));

            if (LoadTicketResult.StatusEnum.OK == ticketResult.Status)
                return ticketResult.Ticket;
            return null;
        }

        /// <summary>
        /// Both tasks are loaded synchronously before validation. The task must exist and must
        /// belong to ticketId, otherwise the same not-found exception is thrown for either case.
        /// </summary>
        public virtual void SendTaskEvent(long ticketId, long taskId, string taskEvent, string tenantKey)
        {
            //STEP 0: Load the task
            var task = GetTask(taskId);
            var ticket = GetTicketById(ticketId);

            //STEP 1: Validate task and ticket, throw exceptions
            if (task == null)
                throw new EntityNotFoundException<Model.Domain.Task>(taskId);

            // A task that exists under another ticket is reported as not found rather than as a
            // mismatch.
            if (task.TickeId != ticketId)
                throw new EntityNotFoundException<Model.Domain.Task>(taskId);

            //STEP 2: Insert data into the Task
            if (taskEvent == "approve")
            {
                task.Result = "approve";
                task.Status = TaskStatusEnum.Approved;
            }
            else if (taskEvent == "reject")
            {
                task.Result = "reject";
                task.Status = TaskStatusEnum.Rejected;
            }
            else
            {
                task.Status = TaskStatusEnum.Completed;
            }

            // The update and the following task event are both sent with Tell, so this method
            // returns without waiting for either actor to process them.
            UpdateTask(task);

            //STEP 3: Send the task event to the TicketProcessor
            ActorSystemRefs.TicketProcessor.Tell(new TaskEventCommand(ticketId, taskId, taskEvent, tenantKey), ActorRefs.NoSender);
        }

        /// <summary>
        /// Fire-and-forget update: no result is returned, so a failed update is not reported to the
        /// caller.
        /// </summary>
        private void UpdateTask(Model.Domain.Task task)
        {
            ActorSystemRefs.TaskManager.Tell(new UpdateTaskCmd(task), ActorRefs.NoSender);
        }

        /// <summary>
        /// Task.Id is assigned only when the insert reply is OK. The permission and ticket-link
        /// messages that follow are sent in either case.
        /// </summary>
        private void InsertTask(Model.Domain.Task task)
        {
            var savetask = StaticAkkaHelper.AskSync<InsertTaskResult>(
                 ActorSystemRefs.TaskManager,
                 new InsertTaskCmd(task));

            if (InsertTaskResult.StatusEnum.OK == savetask.Status)
                task.Id = savetask.Id;

            // Each assignee gets write permission on both the new task and its parent ticket, so
            // assigned users can reach the ticket too.
            if (task.AssignedToArray != null)
            {
                foreach (string assignedTo in task.AssignedToArray)
                {
                    ActorSystemRefs.PermissionsManager.Tell(new AddPermissionCmd(assignedTo, "task", savetask.Id, Permission.PermissionEnum.Write), ActorRefs.NoSender);
                    ActorSystemRefs.PermissionsManager.Tell(new AddPermissionCmd(assignedTo, "ticket", task.TickeId, Permission.PermissionEnum.Write), ActorRefs.NoSender);
                }
            }

            // The admin user gets write permission on the task only, not on the ticket.
            ActorSystemRefs.PermissionsManager.Tell(new AddPermissionCmd(_admin, "task", savetask.Id, Permission.PermissionEnum.Write), ActorRefs.NoSender);

            // Reads task.Id.Value, so this relies on Id holding a value, either from the insert
            // reply above or from the caller.
            ActorSystemRefs.TicketManager.Tell(new UpsertTaskIdArray(task.TickeId, task.Id.Value), ActorRefs.NoSender);
        }


        public virtual Model.Domain.Task SaveTask(Model.Domain.Task task)
        {
            return _SaveTask(task);
        }

        /// <summary>
        /// Picks one of three paths. If Id is set and the task exists, its fields are copied onto
        /// the loaded instance and an update is sent. If Id is set but no task is found, a new task
        /// is inserted with that Id. If Id is null, a new task is inserted and the task manager
        /// supplies the Id.
        /// </summary>
        private Model.Domain.Task _SaveTask(Model.Domain.Task task)
        {
            try
            {
                if (task.Id != null)
                {
                    var taskToUpdate = GetTask(task.Id.Value);
                    if (taskToUpdate != null)
                    {
                        // TaskKey and RowCreatedBy are not copied, so an update keeps the stored
                        // values for those two fields.
                        taskToUpdate.TickeId = task.TickeId;
                        taskToUpdate.Title = task.Title;
                        taskToUpdate.Description = task.Description;
                        taskToUpdate.EventName = task.EventName;
                        taskToUpdate.AssignedTo = task.AssignedTo;
                        taskToUpdate.AssignedToArray = task.AssignedToArray;
                        taskToUpdate.StartDate = task.StartDate;
                        taskToUpdate.DueDate = task.DueDate;
                        taskToUpdate.Status = task.Status;
                        taskToUpdate.WorkflowState = task.WorkflowState;
                        taskToUpdate.TaskType = task.TaskType;
                        taskToUpdate.RowUpdatedBy = "missing";
                        taskToUpdate.RequireValidation = task.RequireValidation;

                        taskToUpdate.Result = task.Result;
                        taskToUpdate.Approve = task.Approve;
                        taskToUpdate.Reject = task.Reject;
                        taskToUpdate.Rules = task.Rules;


                        UpdateTask(taskToUpdate);
                        // Returns the loaded instance with the new values, not the object the
                        // caller passed in.
                        return taskToUpdate;
                    }
                    else
                    {
                        // Keeps the caller's Id and AssignedToArray as given, and carries over the
                        // caller's audit fields unchanged.
                        var newTask = new Model.Domain.Task
                        {
                            Id = task.Id.Value,
                            TickeId = task.TickeId,
                            EventName = task.EventName,
                            Title = task.Title,
                            TaskKey = task.TaskKey,
                            Description = task.Description,
                            AssignedTo = task.AssignedTo,
                            AssignedToArray = task.AssignedToArray,
                            StartDate = task.StartDate,
                            DueDate = task.DueDate,
                            Status = task.Status,
                            TaskType = task.TaskType,
                            WorkflowState = task.WorkflowState,
                            RequireValidation = task.RequireValidation,
                            RowUpdatedBy = task.RowUpdatedBy,
                            RowCreatedBy = task.RowCreatedBy,
                            Result = task.Result,
                            Approve = task.Approve,
                            Reject = task.Reject,
                            Rules = task.Rules
                        };
                        InsertTask(newTask);

                        return newTask;
                    }
                }
                else
                {
                    var newTask = new Model.Domain.Task
                    {
                        TickeId = task.TickeId,
                        EventName = task.EventName,
                        Title = task.Title,
                        TaskKey = task.TaskKey,
                        Description = task.Description,
                        AssignedTo = task.AssignedTo,
                        AssignedToArray = AssignToHelper.ToArray(task.AssignedTo),
                        StartDate = task.StartDate,
                        DueDate = task.DueDate,
                        Status = task.Status,
                        TaskType = task.TaskType,
                        WorkflowState = task.WorkflowState,
                        RequireValidation = task.RequireValidation,
                        RowUpdatedBy = "missing",
                        RowCreatedBy = "missing",
                        Result = task.Result,
                        Approve = task.Approve,
                        Reject = task.Reject,
                        Rules = task.Rules
                    };

                    InsertTask(newTask);

                    return newTask;
                }
            }
            catch (Exception ex)
            {
                // Logged at Fatal level. The bare throw rethrows the same exception and keeps its
                // original stack trace.
                Logger.Fatal(ex.ToString(), ex);
                throw;
            }
        }

        public virtual Model.Domain.Task GetTask(long id)
        {
            var loadtask = StaticAkkaHelper.AskSync<LoadTaskResult>(
                 ActorSystemRefs.TaskManager,
                 new LoadTaskCmd(id));
            if (LoadTaskResult.StatusEnum.OK == loadtask.Status)
                return loadtask.Task;
            return null;
        }

        /// <summary>
        /// Builds the list of referents to search by. It uses the caller's groups when the user
        /// lookup succeeds, or else just the username. It then queries the tasks of ticketId for
        /// those referents.
        /// </summary>
        public virtual List<Model.Domain.Task> GetByTicketId(SharePointHeadersModel sharePointHeadersModel, long ticketId)
        {
            Logger.Warn("GetByTicketId start");

            string[] referentSearch = new string[] { };
            // Without headers the query runs as the admin user.
            string username = _admin;
            if (sharePointHeadersModel != null)
            {
                username = sharePointHeadersModel.Username;
            }

            var userResult = StaticAkkaHelper.AskSync<QueryUserResult>(
                ActorSystemRefs.UserManager,
                new QueryUserCmd(username));

            if (userResult.Status == QueryUserResult.StatusEnum.OK && userResult.QueryResult != null && userResult.QueryResult.Properties != null)
            {
                // groups is read dynamically from the user properties, and each entry is turned
                // into a string. For example, groups ["a","b"] gives referents ["a","b"]; the
                // username itself is not added.
                dynamic groupsObject = userResult.QueryResult.Properties.groups;
                List<string> roles = new List<string>();

                foreach (var g in groupsObject)
                {
                    roles.Add(g.ToString());
                }
                referentSearch = roles.ToArray();
                Logger.Warn("GetByTicketId roles");
            }
            else
            {
                // Used when the user lookup fails or returns no properties: the search then
                // matches tasks for the username alone.
                referentSearch = new string[]
                {
                    username
                };
            }

            var query = StaticAkkaHelper.AskSync<QueryTaskResult>(
                ActorSystemRefs.TaskManager,
                new QueryTaskCmd(null, referentSearch, ticketId));

            if (Integration.Commands.TaskManager.QueryTaskResult.StatusEnum.OK == query.Status)
                return query.QueryResult;
            // Any non-OK reply is reported as not found, keyed by the ticket id rather than a task
            // id.
            throw new EntityNotFoundException<Model.Domain.Task>(ticketId);
        }

        /// <summary>
        /// Queries all tickets (null ticket id) for a single fixed referent. It then keeps only
        /// tasks whose Status is Open, filtering on the returned list.
        /// </summary>
        public virtual List<Model.Domain.Task> GetOpenCustomTasks()
        {
            var referentSearch = new string[]
            {
                "script@customer.example"
            };


            var query = StaticAkkaHelper.AskSync<QueryTaskResult>(
                        ActorSystemRefs.TaskManager,
                        new QueryTaskCmd(null, referentSearch, null));

            if (Integration.Commands.TaskManager.QueryTaskResult.StatusEnum.OK == query.Status)
                return query.QueryResult.Where(t => t.Status == TaskStatusEnum.Open).ToList();
            // Returns null rather than an empty list when the query reply is not OK.
            return null;
        }

        public virtual List<Model.Domain.Task> GetDelayedTasks()
        {
            return null;
        }

        public virtual void test()
        {
        }
    }
}
