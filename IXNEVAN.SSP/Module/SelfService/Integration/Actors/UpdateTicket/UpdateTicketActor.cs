/*
 * Applies an update activity to a stored ticket. On each UpdateTicketCommand the actor reloads the
 * ticket and takes the attribute name and value from the command's activity. It strips surrounding
 * single quotes, writes the value into the ticket's JSON and saves the ticket. It replies to the
 * sender on both paths: "continue" on success or when nothing was set, and "error" when any step
 * throws, which the waiting workflow uses to decide whether to stop.
 */
using System;
using Akka.Actor;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using IXNEVAN.SSP.Module.SelfService.Services.JavaScript;
using IXNEVAN.SSP.Services.Commands.UpdateTicket;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.UpdateTicket
{
    public class UpdateTicketActor : ReceiveActor
    {
        public const string CONST_NAME = "UpdateTicketActor";

        private readonly ITicketService _ticketService;
        private readonly ITaskService _taskService;
        private readonly IJavaScriptService _javaScriptService;

        public UpdateTicketActor(IJavaScriptService javaScriptService,
            ITicketService ticketService,
            ITaskService taskService)
        {
            _javaScriptService = javaScriptService;
            _ticketService = ticketService;
            _taskService = taskService;
            // WorkflowActor waits for this reply with AskSync, so every path through
            // HandleCondition must answer Sender.
            Receive<UpdateTicketCommand>(cmd => HandleCondition(cmd));
        }

        /// <summary>
        /// Sets a top-level property of the ticket JSON and persists the ticket. The value goes
        /// through the dynamic JObject indexer as a string, so "5" is stored as the JSON string "5"
        /// and not the number 5. An existing key is overwritten and a missing one is added. Errors
        /// are logged and rethrown, so HandleCondition replies "error".
        /// </summary>
        private void setAttribute(string json, global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket ticket, string attributeName, string val)
        {
            try
            {
                dynamic rootObject = JObject.Parse(json);
                rootObject[attributeName] = val;

                // Formatting.None writes compact JSON without indentation before saving.
                ticket.Json = rootObject.ToString(Formatting.None);
                _ticketService.SaveTicket(null, ticket);
            }
            catch (Exception ex)
            {
                Logger.Error("Error in setAttribute", ex);
                throw;
            }
        }

        private void HandleCondition(UpdateTicketCommand cmd)
        {
            try
            {
                // Look up ticket
                var ticket = _ticketService.GetTicket(null, cmd.TicketId);

                string json_data = ticket.Json;

                // Nothing is written unless both attribute and value are non-empty, so an empty
                // value cannot clear an attribute, and the reply is still "continue".
                if (!string.IsNullOrEmpty(cmd.Activity.attribute))
                {
                    if (!string.IsNullOrEmpty(cmd.Activity.value))
                    {
                        // Remove quotes if needed..
                        var value = cmd.Activity.value.Trim().Replace("''", "");
                        // After trimming, every doubled quote pair has been removed; now at most
                        // one leading and one trailing single quote are cut. Example: "'it''s'"
                        // becomes "'its'" and then "its".
                        if (value.StartsWith("'"))
                        {
                            value = value.Substring(1);
                        }
                        if (value.EndsWith("'"))
                        {
                            value = value.Substring(0, value.Length - 1);
                        }

                        // The attribute name only loses one surrounding quote on each side;
                        // doubled quotes inside it are kept.
                        var attributeTrim = cmd.Activity.attribute.Trim();
                        if (attributeTrim.StartsWith("'"))
                        {
                            attributeTrim = attributeTrim.Substring(1);
                        }
                        if (attributeTrim.EndsWith("'"))
                        {
                            attributeTrim = attributeTrim.Substring(0, attributeTrim.Length - 1);
                        }

                        setAttribute(json_data, ticket, attributeTrim, value);
                    }
                }
                // Report back to the workflow
                Sender.Tell("continue", Self);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in UpdateTicketActor UpdateTicketCommand", ex);
                // In WorkflowActor's update branch an "error" reply sets endProcess, so no next
                // step is sent for this activity.
                Sender.Tell("error", Self);
            }
        }
    }
}
