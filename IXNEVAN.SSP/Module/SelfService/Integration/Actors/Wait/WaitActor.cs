/*
 * Evaluates a ticket's wait condition on each WaitCommand and replies to the sender with
 * "continue", "end" or "error". A JavaScript preamble is built that fills three maps, keyed by
 * task key, with the ticket's completed, approved and rejected tasks. The activity's waitUntil
 * script is appended after it, and the whole script runs against the ticket's JSON through the
 * JavaScript service, expecting a boolean. An empty or null waitUntil skips evaluation and replies
 * "end". Any exception is logged and answered with "error". The three services come from the
 * constructor, and the actor keeps no other state between messages.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Services.JavaScript;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using IXNEVAN.SSP.Services.Commands.Wait;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Wait
{
    public class WaitActor : ReceiveActor
        {
        public const string CONST_NAME = "WaitActor";
        readonly ITicketService _ticketService;
        readonly ITaskService _taskService;
        readonly IJavaScriptService _javaScriptService;
        public WaitActor(IJavaScriptService javaScriptService , ITicketService ticketService, ITaskService taskService)
        {
            _javaScriptService = javaScriptService;
            _ticketService = ticketService;
            _taskService = taskService;
            Receive<WaitCommand>(cmd => HandleCondition(cmd));
        }

        /// <summary>
        /// The maps start empty, so a task key that is absent from a map reads as undefined (falsy)
        /// in the condition.
        /// </summary>
        private string createScript(long ticketId, string waitUntil)
        {
            StringBuilder statement = new StringBuilder();

            statement.AppendLine("var taskDone = {};");
            statement.AppendLine("var taskApproved = {};");
            statement.AppendLine("var taskRejected = {};");
            List<global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Task> tasks = _taskService.GetByTicketId(null, ticketId);
            foreach (var t in tasks)
            {
                // Tasks without a key cannot be referenced by the condition, so they are left out.
                if (!String.IsNullOrEmpty(t.TaskKey))
                {
                    // Yields a single-quoted, escaped JavaScript literal: key review gives
                    // taskDone['review'] = true;.
                    var key = JsonConvert.ToString(t.TaskKey, '\'');

                    if (t.Status == TaskStatusEnum.Completed)
                    {
                        statement.AppendLine("taskDone[" + key + "] = true;");
                    }

                    if (t.Status == TaskStatusEnum.Approved)
                    {
                        statement.AppendLine("taskApproved[" + key + "] = true;");
                    }

                    if (t.Status == TaskStatusEnum.Rejected)
                    {
                        statement.AppendLine("taskRejected[" + key + "] = true;");
                    }
                }
            }

            statement.AppendLine("");
            // The condition comes last so that it can read the three maps declared above it.
            statement.AppendLine(waitUntil);

            return statement.ToString();

        }


        private void HandleCondition(WaitCommand cmd)
        {
            try
            {
                bool result = false;

                if (!String.IsNullOrEmpty(cmd.Activity.waitUntil))
                {
                    var ticket = _ticketService.GetTicket(null, cmd.TicketId);
                    var json = ticket.Json;

                    const string returnStatement = "";

                    var statement = createScript(cmd.TicketId, cmd.Activity.waitUntil);

                    result = _javaScriptService.ExecuteStatement<bool>(json, returnStatement, statement, false);
                }

                // A false result, including a skipped empty condition, replies "end".
                if (result)
                {
                    Sender.Tell("continue", Self);
                }
                else
                {
                    Sender.Tell("end", Self);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in ReadMsgInActor Handle", ex);
                Sender.Tell("error", Self);
            }

        }

    }
}
