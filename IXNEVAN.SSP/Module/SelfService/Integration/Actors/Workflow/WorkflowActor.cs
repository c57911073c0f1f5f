/*
 * Drives a ticket through its workflow definition as a chain of messages the actor sends to
 * itself. An ExecuteProcessCommand loads the activities that follow a given process guid and runs
 * each one through executeActivity. For every activity that neither paused nor ended the flow, it
 * sends itself a new ExecuteProcessCommand. executeActivity dispatches by ActivityType to child
 * actors created in PreStart: it waits synchronously on condition, wait, approval, task, custom
 * and update, and sends mail and custom code without waiting. TaskCompletedCommand resumes a
 * paused flow after optionally moving the ticket to a new status, and ReplayProcessCommand reruns
 * a single activity on its own.
 */
using System;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Activity;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Condition;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Custom;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Mail;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.UpdateTicket;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Wait;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Activity;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Condition;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Mail;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using IXNEVAN.SSP.Module.SelfService.Services.Workflow;
using IXNEVAN.SSP.Services.Commands.Custom;
using IXNEVAN.SSP.Services.Commands.UpdateTicket;
using IXNEVAN.SSP.Services.Commands.Wait;
using Newtonsoft.Json.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow
{
    public class WorkflowActor : ReceiveActor
    {
        public const string CONST_NAME = "WorkflowActor";

        private readonly IActorFactoryService _actorFactoryService;
        private readonly ITaskService _taskService;
        private readonly ITicketService _ticketService;
        private readonly IWorkflowService _workflowService;
        /// <summary>
        /// Child actor references are null until PreStart runs. Akka runs PreStart before the first
        /// message is processed, so executeActivity finds them set.
        /// </summary>
        private IActorRef _conditionActor;
        private IActorRef _createTaskActor;
        private IActorRef _customCodeActor;
        private IActorRef _mailNotificationProcessor;
        private IActorRef _updateTicketActor;
        private IActorRef _waitActor;

        public WorkflowActor(
            IActorFactoryService actorFactoryService,
            IXNEVAN.SSP.Module.SelfService.Services.Mail.IMailTemplateService mailTemplateService,
            IXNEVAN.SSP.Module.SelfService.Services.Mail.IMailAddressService mailAddressService,
            ITicketService ticketService, IXNEVAN.SSP.Module.SelfService.Services.Task.ITaskService taskService,
            IWorkflowService workflowService)
        {
            _ticketService = ticketService;
            _taskService = taskService;
            _workflowService = workflowService;
            _actorFactoryService = actorFactoryService;

            // Only these three message types are matched by this ReceiveActor.
            Receive<TaskCompletedCommand>(cmd => OnTaskCompletedCommand(cmd));
            Receive<ExecuteProcessCommand>(cmd => OnExecuteProcessCommand(cmd));
            Receive<ReplayProcessCommand>(cmd => OnExecuteReplayCommand(cmd));
        }

        /// <summary>
        ///     Execute the specified activity.
        ///     Responsible for delegating invocations to the proper agent.
        /// </summary>
        private void executeActivity(Ticket ticket, long? previousTaskId, WorkflowProcessModel activity, WorkflowProcessModel parentActivity, ref bool pauseProcess, ref bool endProcess)
        {
            // The checks are independent ifs on exact, case-sensitive strings, so at most one
            // branch runs and an unknown type does nothing. pauseProcess and endProcess are
            // outputs for the caller. Pause is only ever raised, never cleared. End is set true by
            // halt and overwritten by the condition, wait and update branches.
            if (activity.ActivityType == "end")
            {
                // An "end" activity is only logged; it does not set endProcess, so
                // OnExecuteProcessCommand still sends the next ExecuteProcessCommand after it.
                ActorSystemRefs.LogManager.Tell(new InsertLogCmd(ticket.Id.Value, new LogItem("workflow", activity.guid, "end")));
            }

            if (activity.ActivityType == "halt")
            {
                ActorSystemRefs.LogManager.Tell(new InsertLogCmd(ticket.Id.Value, new LogItem("workflow", activity.guid, "halt")));

                endProcess = true;
            }

            if (activity.ActivityType == "debug")
            {
                ActorSystemRefs.LogManager.Tell(new InsertLogCmd(ticket.Id.Value, new LogItem("workflow", activity.guid, "debug")));
            }


            if (activity.ActivityType == "condition")
            {
                // AskSync blocks this actor until the condition actor answers. Only the reply
                // "end" stops traversal; any other string continues. previousTaskId, which is null
                // on replay, is forwarded together with both condition expressions.
                var res = AkkaHelper.StaticAkkaHelper.AskSync<string>(_conditionActor, new ConditionCommand(
                    activity.guid, ticket.Id.Value, previousTaskId, activity.endCondition, activity.continueCondition));

                endProcess = "end".Equals(res);
            }

            if (activity.ActivityType == "wait")
            {
                var res = AkkaHelper.StaticAkkaHelper.AskSync<string>(_waitActor, new WaitCommand(ticket.Id.Value, activity));

                endProcess = "end".Equals(res);
            }

            if (activity.ActivityType == "mail")
            {
                // Mail is sent with Tell and not awaited, so it never pauses or ends the flow.
                _mailNotificationProcessor
                    .Tell(new MailNotificationCommand(ticket.Id.Value, ticket.Json, activity, parentActivity, ticket.testMode));
            }

            if (activity.ActivityType == "approval")
            {
                // Approval and task both ask the create-task actor. A Result of "pause" stops
                // traversal of this branch; OnTaskCompletedCommand is what later continues from
                // this activity's guid.
                var taskResult = AkkaHelper.StaticAkkaHelper.AskSync<CreateTaskResult>(_createTaskActor, new CreateApprovalCommand(ticket.Id.Value, ticket.Json, activity));

                if (!pauseProcess)
                    pauseProcess = "pause".Equals(taskResult.Result);
            }

            if (activity.ActivityType == "task")
            {
                var taskResult = AkkaHelper.StaticAkkaHelper.AskSync<CreateTaskResult>(_createTaskActor, new CreateTaskCommand(ticket.Id.Value, ticket.Json, activity));
                if (!pauseProcess)
                    pauseProcess = "pause".Equals(taskResult.Result);
            }

            if (activity.ActivityType == "custom")
            {
                var taskResult = AkkaHelper.StaticAkkaHelper.AskSync<CreateTaskResult>(_createTaskActor, new CreateTaskCommand(ticket.Id.Value, ticket.Json, activity));
                if (!pauseProcess)
                    pauseProcess = "pause".Equals(taskResult.Result);

                // Custom code is started only when the task actor returned a task id, and this
                // actor does not wait for its result.
                if (taskResult.TaskId.HasValue)
                {
                    _customCodeActor.Tell(new CustomCodeCommand(ticket.Id.Value, taskResult.TaskId.Value, ticket.Json, activity, ticket.testMode));
                }
            }

            if (activity.ActivityType == "update")
            {
                // The command carries ticket.Json, but UpdateTicketActor reloads the ticket
                // itself. Only an "error" reply ends the flow.
                var res = AkkaHelper.StaticAkkaHelper.AskSync<string>(_updateTicketActor, new UpdateTicketCommand(ticket.Id.Value, ticket.Json, activity, ticket.testMode));
                endProcess = "error".Equals(res);
            }
        }

        /// <summary>
        /// Reruns the activity identified by cmd.ProcessGuid with no previous task id. The local
        /// flags are discarded afterwards, so the replay never continues to the following
        /// activities. There is no try/catch here, so an exception escapes to Akka supervision
        /// instead of being logged as in the other handlers.
        /// </summary>
        private void OnExecuteReplayCommand(ReplayProcessCommand cmd)
        {
            // look up ticket
            Ticket ticket = _ticketService.GetTicket(null, cmd.TicketId);

            dynamic json = JObject.Parse(ticket.Json);

            // We need to load the process relatedto the GUID, and execute it..
            var process = _workflowService.LoadProcess(ticket.DocumentType, ticket.WorkflowGuid, cmd.ProcessGuid, cmd.TenantKey);

            var pauseProcess = false;
            var endProcess = false;

            executeActivity(ticket, null, process.Process, process.Parent, ref pauseProcess, ref endProcess);
        }

        /// <summary>
        ///     Traverse to next step and execute activity.
        /// </summary>
        /// <param name="cmd"></param>
        private void OnExecuteProcessCommand(ExecuteProcessCommand cmd)
        {
            try
            {
                Ticket ticket = _ticketService.GetTicket(null, cmd.TicketId);

                dynamic json = JObject.Parse(ticket.Json);

                // Find next process model - which should be executed
                var processModels = _workflowService.LoadNextProcess(ticket.DocumentType, ticket.WorkflowGuid, cmd.TenantKey, cmd.ProcessGuid);

                // When LoadNextProcess returns several models, each one is executed and continued
                // independently. A null or empty result sends nothing, so traversal stops there.
                if (processModels != null && processModels.Length > 0)
                {
                    foreach (var processModel in processModels)
                    {
                        if (processModel.Process != null)
                        {
                            // The flags are fresh for each model, so one branch pausing does not
                            // stop its siblings.
                            var pauseProcess = false;
                            var endProcess = false;

                            executeActivity(ticket, cmd.PreviousTaskId, processModel.Process, processModel.Parent, ref pauseProcess, ref endProcess);

                            // Continuing by messaging Self rather than recursing makes each step a
                            // separate message, so other commands can be processed between steps.
                            // PreviousTaskId is carried forward unchanged, and the executed
                            // activity's guid becomes the starting point for the next lookup.
                            if (!pauseProcess && !endProcess)
                                Self.Tell(new ExecuteProcessCommand(cmd.TicketId, cmd.PreviousTaskId,
                                    processModel.Process.guid, cmd.TenantKey));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so this message sends no further
                // ExecuteProcessCommand.
                Logger.Error(Self.Path.Name + ": Unhandled exception in WorkflowActor ExecuteProcessCommand", ex);
            }
        }

        /// <summary>
        ///     Complete specified task.
        /// </summary>
        private void OnTaskCompletedCommand(TaskCompletedCommand cmd)
        {
            try
            {
                // Resumes a flow that paused on an approval, task or custom activity. The
                // completed activity's guid is used both to apply its nextState and as the
                // starting point of the next ExecuteProcessCommand. That command is sent even when
                // LoadProcess returns null, and it carries cmd.TaskId as the previous task id.
                Ticket ticket = _ticketService.GetTicket(null, cmd.TicketId);

                // Now we can find next step of the workflow
                var process = _workflowService.LoadProcess(ticket.DocumentType, ticket.WorkflowGuid, cmd.ProcessGuid, cmd.TenantKey);

                if (process != null)
                {
                    // A nextState of 0 leaves the status alone; 0 is the constructor default and
                    // also the value left when parseBody found no valid number. A positive value
                    // is cast directly, e.g. 3 becomes (TicketStatusEnum)3, and then saved.
                    if (process.Process.nextState > 0)
                    {
                        var ws = (TicketStatusEnum)process.Process.nextState;

                        ticket.Status = ws;
                        _ticketService.SaveTicket(null, ticket);
                    }
                }

                // Move to next process
                Self.Tell(new ExecuteProcessCommand(cmd.TicketId, cmd.TaskId, cmd.ProcessGuid, cmd.TenantKey));
            }

            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in WorkflowActor TaskCompletedCommand", ex);
            }
        }

        /// <summary>
        /// Children are created in this actor's context, so they are supervised by it and stop with
        /// it. Each child name is prefixed with this actor's own path name.
        /// </summary>
        protected override void PreStart()
        {
            _mailNotificationProcessor = _actorFactoryService.CreateActor<MailNotificationProcessor>(Context, Self.Path.Name + "_MailNotificationProcessor");
            _conditionActor = _actorFactoryService.CreateActor<ConditionActor>(Context, Self.Path.Name + "_ConditionActor");
            _createTaskActor = _actorFactoryService.CreateActor<CreateTaskActor>(Context, Self.Path.Name + "_CreateActivityActor");
            _customCodeActor = _actorFactoryService.CreateActor<CustomCodeActor>(Context, Self.Path.Name + "_CustomCodeActor");
            _waitActor = _actorFactoryService.CreateActor<WaitActor>(Context, Self.Path.Name + "_WaitActor");
            _updateTicketActor = _actorFactoryService.CreateActor<UpdateTicketActor>(Context, Self.Path.Name + "_UpdateTicketActor");
        }
    }
}
