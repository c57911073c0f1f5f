/*
 * Decides whether a workflow stops or goes on after a step. For each ConditionCommand it runs the
 * optional end and continue conditions through the JavaScript service, against the ticket's JSON
 * and a small object built from the previous task's result. It then logs the outcome to the log
 * manager and replies "end", "continue" or "error" to the sender.
 */
using System;

using Akka.Actor;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Condition;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Common;
using Newtonsoft.Json.Linq;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager;
using IXNEVAN.SSP.Module.SelfService.Services.JavaScript;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Condition
{
    public class ConditionActor : ReceiveActor
    {
        public const string CONST_NAME = "ConditionActor";

        private readonly ITicketService _ticketService;
        private readonly ITaskService _taskService;
        private readonly IJavaScriptService _javaScriptService;

        public ConditionActor(IJavaScriptService javaScriptService, ITicketService ticketService, ITaskService taskService)
        {
            _javaScriptService = javaScriptService;
            _ticketService = ticketService;
            _taskService = taskService;

            Receive<ConditionCommand>(cmd => HandleCondition(cmd));
        }

        /// <summary>
        /// Builds the task object the conditions can read. It is "{}" when there is no previous
        /// task id, or when that task's Result is neither "approve" nor "reject". Newtonsoft's
        /// JObject.Parse accepts the unquoted keys.
        /// </summary>
        private string getTaskJson(long? PreviousTaskId)
        {
            string taskJson = "{}";
            if (PreviousTaskId != null)
            {
                var prevTask = _taskService.GetTask((long)PreviousTaskId);

                // Calling Equals on the literal means a null Result gives false instead of
                // throwing.
                if ("approve".Equals(prevTask.Result))
                {
                    taskJson = "{approved:true, rejected:false}";
                }
                else if ("reject".Equals(prevTask.Result))
                {
                    taskJson = "{approved:false, rejected:true}";
                }
            }
            return taskJson;
        }

        private void HandleCondition(ConditionCommand cmd)
        {
            try
            {
                // Starts false, so a command with neither condition set gets the reply "continue".
                bool hasExit = false;

                if (!string.IsNullOrEmpty(cmd.EndCondition))
                {
                    var ticket = _ticketService.GetTicket(null, cmd.TicketId);
                    var ticketJObject = JObject.Parse(ticket.Json);

                    var taskJson = getTaskJson(cmd.PreviousTaskId);
                    var taskJObject = JObject.Parse(taskJson);

                    // A true end condition marks the workflow to exit.
                    hasExit = _javaScriptService.ExecuteBoolStatement(ticketJObject, taskJObject, cmd.EndCondition, false);
                }

                if (!string.IsNullOrEmpty(cmd.ContinueCondition))
                {
                    // The ticket and task object are fetched and parsed again here, so this block
                    // does not depend on the end-condition block having run.
                    var ticket = _ticketService.GetTicket(null, cmd.TicketId);
                    var ticketJObject = JObject.Parse(ticket.Json);

                    var taskJson = getTaskJson(cmd.PreviousTaskId);
                    var taskJObject = JObject.Parse(taskJson);

                    // The exit comes from either side: a true end condition or a false continue
                    // condition. Example: end false and continue false gives hasExit = false ||
                    // !false = true, so the reply is "end".
                    hasExit = hasExit || !_javaScriptService.ExecuteBoolStatement(ticketJObject, taskJObject, cmd.ContinueCondition, true);
                }

                // The log is sent with Tell and is not awaited; it records both conditions and the
                // decision.
                ActorSystemRefs.LogManager.Tell(new InsertLogCmd(cmd.TicketId, new LogItem("workflow", cmd.ProcessGuid, new { action = "executeActivity", actor = CONST_NAME, previousTaskId = cmd.PreviousTaskId, result = hasExit, continueCondition = cmd.ContinueCondition, endCondition = cmd.EndCondition })));

                if (hasExit)
                {
                    Sender.Tell("end", Self);
                }
                else
                {
                    Sender.Tell("continue", Self);
                }
            }
            catch (Exception ex)
            {
                // A failure in the ticket lookup, the JSON parsing or the script still gets the
                // sender a reply, "error", after logging.
                Logger.Error(Self.Path.Name + ": Unhandled exception in ReadMsgInActor Handle", ex);
                Sender.Tell("error", Self);
            }

        }
    }
}
