/*
 * An Akka actor that turns ticket and task events into changes on stored tickets and tasks, and
 * drives a child workflow actor. Ticket events load a ticket, may change its status and owner,
 * save it and send an ExecuteProcessCommand. Account-creation and employment-number results write
 * fields into the ticket's JSON, then send this actor a "closeTask" TaskEventCommand. That event
 * marks the task completed, saves it and reports a TaskCompletedCommand to the workflow actor.
 * Replay and resend commands go to the workflow actor unchanged. The child actors are created in
 * PreStart, which Akka runs before the first message is handled.
 */
using System;
using Akka.Actor;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Activity;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Mail;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Tickets;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Services.EmployeeService;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Activity;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Tickets;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Task;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Tickets
{
	/// <summary>
	/// Akka hands this actor one message at a time, so handlers never run at the same time over the
	/// shared service and actor fields.
	/// </summary>
	public class TicketProcessor : ReceiveActor

	{
		public const string CONST_NAME = "TicketProcessor";

	    private readonly ITicketService _ticketService;
	    private readonly ITaskService _taskService;
	    private readonly IEmployeeService _employeeService;

        private readonly IActorFactoryService _actorFactoryService;
        /// <summary>
        /// Null until PreStart creates the child actors; every handler that calls Tell relies on
        /// that having run.
        /// </summary>
        private IActorRef _createActivityActor;
	    private IActorRef _workflowActor;

		/// <summary>
		/// Only stores the services and binds each message type to its handler; no actor is created
		/// here.
		/// </summary>
		public TicketProcessor(IActorFactoryService actorFactoryService, ITicketService ticketService, ITaskService taskService, IEmployeeService employeeService)
		{
		    _ticketService = ticketService;
		    _taskService = taskService;
		    _employeeService = employeeService;
            _actorFactoryService = actorFactoryService;

            Receive<TicketEventCommand>(cmd => OnTicketEventReceive(cmd));

			Receive<TaskEventCommand>(cmd => OnTaskEventReceive(cmd));

		    Receive<AccountCreationResultCommand>(cmd => OnAccountCreationResultCommand(cmd));

		    Receive<CreateEmploymentIdCommand>(cmd => OnCreateEmploymentIdCommand(cmd));

		    Receive<ResendMailMessageCommand2>(cmd => OnResendMailMessageCommand2(cmd));

            Receive<ReplayProcessCommand>(cmd => OnReplayProcessCommand(cmd));
        }

	    /// <summary>
	    /// Passed on unchanged so the workflow actor decides how to replay.
	    /// </summary>
	    private void OnReplayProcessCommand(ReplayProcessCommand cmd)
	    {
	        // process replay command
	        _workflowActor.Tell(cmd);
	    }

        private void OnResendMailMessageCommand2(ResendMailMessageCommand2 cmd)
        {
            _workflowActor.Tell(cmd);
        }

        /// <summary>
        /// Finds the ticket through the task's TickeId, not from the command. A
        /// ResetResendRegMessage command changes no data and only closes the task.
        /// </summary>
        private void OnAccountCreationResultCommand(AccountCreationResultCommand cmd)
	    {
	        // set user account data 
	        var task = _taskService.GetTask(cmd.TaskId);
	        var ticket = _ticketService.GetTicket(null, task.TickeId);
	        // Any other type writes the user name into both username and usernameKey, plus the
	        // password. The email is also written, except for CreateRegMessageOnly.
	        if (cmd.CmdType != (int)EnumActivityCommandType.ResetResendRegMessage)
	        {
	            dynamic json = JObject.Parse(ticket.Json);

	            json.username = cmd.UserName;
	            json.usernameKey = cmd.UserName;
	            json.password = cmd.Pwd;
	            if (cmd.CmdType != (int)EnumActivityCommandType.CreateRegMessageOnly)
	                json.email = cmd.Email; // if we only create mail.account, dont update email address

                // The edited JSON is written back compactly before the ticket is saved.
                ticket.Json = json.ToString(Formatting.None);
	            // save to db
	            _ticketService.SaveTicket(null, ticket);
	        }

	        // complete task
	        Self.Tell(new TaskEventCommand(ticket.Id.Value, task.Id.Value, "closeTask", cmd.TenantKey));
	    }

	    /// <summary>
	    /// Only tickets whose DocumentType is "new_employee" get a generated number. Tickets of any
	    /// other type still have their task closed.
	    /// </summary>
	    private void OnCreateEmploymentIdCommand(CreateEmploymentIdCommand cmd)
	    {
	        var task = _taskService.GetTask(cmd.TaskId);
	        var ticket = _ticketService.GetTicket(null, task.TickeId);

	        dynamic json = JObject.Parse(ticket.Json);

            if (ticket.DocumentType == "new_employee")
            {
                Logger.Info("about to call GenerateEmployeeNumber");

                // These casts convert the JSON values through JToken at run time, so each of these
                // fields must hold a value that converts to int.
                int company = json.company;
                int mainRole = json.mainRole;
                int location = json.location;
                int typeOfEmployment = json.typeOfEmployment;

                Logger.Info("company: " + company);
                Logger.Info("mainRole: " + mainRole);

                json.employmentNumber = _employeeService.GenerateEmployeeNumber(
                                            company, mainRole, location, typeOfEmployment
                                        );
                Logger.Info("employmentNumber: " + json.employmentNumber);

                ticket.Json = json.ToString(Formatting.None);
                // save to db
                _ticketService.SaveTicket(null, ticket);
            }

	        // complete task
	        Self.Tell(new TaskEventCommand(ticket.Id.Value, task.Id.Value, "closeTask", cmd.TenantKey));
        }

	    /// <summary>
	    /// Maps the event name to a status and result. For example, "closeTask" or "EmploymentId"
	    /// gives Completed with "done", and "reject" gives Rejected with "reject".
	    /// </summary>
	    private void OnTaskEventReceive(TaskEventCommand cmd)
	    {
	        // set status to task
	        var taskToProcess = _taskService.GetTask(cmd.TaskId);
		    // Cleared for unknown event names, so the task is neither saved nor reported to the
		    // workflow.
		    bool processQ = true;

		    switch (cmd.EventName)
		    {
                case "EmploymentId":
                        taskToProcess.Status = TaskStatusEnum.Completed;
                        taskToProcess.Result = "done";
                    break;
                case "closeTask":
						taskToProcess.Status = TaskStatusEnum.Completed;
						taskToProcess.Result = "done";
					break;
				case "approve":
						taskToProcess.Status = TaskStatusEnum.Approved;
						taskToProcess.Result = "approve";
					break;
				case "reject":
						taskToProcess.Status = TaskStatusEnum.Rejected;
						taskToProcess.Result = "reject";
					break;

				default:
		            processQ = false;
		            break;
			}


		    if (processQ)
		    {
                // save task
                _taskService.SaveTask(taskToProcess);

                // Sends the task's own WorkflowState, so the workflow carries on from the state
                // recorded on that task.
                _workflowActor.Tell(new TaskCompletedCommand(cmd.TicketId, cmd.TaskId, taskToProcess.WorkflowState, cmd.TenantKey));
            }
		}

		/// <summary>
		/// Unlisted names, "new_employee" and "account_created" leave the ticket untouched. The two
		/// manager completion names throw instead.
		/// </summary>
		private void OnTicketEventReceive(TicketEventCommand cmd)
		{
			Logger.Debug(Self.Path.Name + ": OnReceive TicketEventCommand");

			var ticket = _ticketService.GetTicket(null, cmd.Id);

            dynamic ticketJson = JObject.Parse(ticket.Json);

		    switch (cmd.EventName)
			{
                case "new_employee":
                    break;

                case "account_created":
                    break;

                case "manager_completion":
		            throw new Exception("never ever end up here");
                case "manager_completion_for_transfer":
		            throw new Exception("never ever end up here");


                // Hands the ticket back to its manager for review. Because WorkflowState is
                // cleared before saving, the ExecuteProcessCommand carries null and the process
                // runs from its start.
                case "hr_done":
					ticket.Status = TicketStatusEnum.Review;
                    // when hr complete then move ticket back to manager...
                    ticket.CurrentOwner = ticket.Manager;
                    ticket.WorkflowState = null; // restart workflow
                    _ticketService.SaveTicket(null, ticket);
                    _workflowActor.Tell(new ExecuteProcessCommand(ticket.Id.Value,null, ticket.WorkflowState, cmd.TenantKey));
                    break;


		        // Runs the workflow from the ticket's current state without changing or saving the
		        // ticket.
		        case "run":
                   _workflowActor.Tell(new ExecuteProcessCommand(ticket.Id.Value, null, ticket.WorkflowState,
						   cmd.TenantKey));
                    break;

                // Marks the ticket as Submitted and saves it before the workflow continues from
                // its current state.
                case "registration_done":
		            Logger.Info("registration_done, about to GenerateEmployeeNumber");

					ticket.Status = TicketStatusEnum.Submitted;
					_ticketService.SaveTicket(null, ticket);
					_workflowActor.Tell(new ExecuteProcessCommand(ticket.Id.Value, null, ticket.WorkflowState, cmd.TenantKey));
                    break;

				default:
					break;
			}
		}

	    /// <summary>
	    /// Both children live under this actor's context, and their names come from its own path
	    /// name. For example, an actor named "TicketProcessor" gets
	    /// "TicketProcessor_WorkflowActor".
	    /// </summary>
	    protected override void PreStart()
		{
		    _createActivityActor = _actorFactoryService.CreateActor<CreateTaskActor>(Context, Self.Path.Name+"_CreateActivityActor");
			_workflowActor = _actorFactoryService.CreateActor<WorkflowActor>(Context, Self.Path.Name + "_WorkflowActor");
        }

	}
}
