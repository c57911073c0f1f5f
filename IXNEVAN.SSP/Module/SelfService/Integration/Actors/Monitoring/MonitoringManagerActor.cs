/*
 * Runs a system check when it receives a RunSystemTestCmd. It first asks the task manager,
 * synchronously, for tasks in the "admin" resource group and keeps the ticket ids of tasks that
 * are neither approved nor completed. It then asks the ticket manager for tickets matching a
 * draft-status query and narrows them to those ids. An error result from either query, or any
 * exception, sends the service desk and IXNEVAN helpers a message naming the stage that failed. No
 * reply is sent to the sender.
 */
using Akka.Actor;
using AkkaHelper;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.MonitoringManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TaskManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Monitoring
{
    public class MonitoringManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "MonitoringManagerActor";

        public MonitoringManagerActor()
        {
            // RunSystemTestCmd is the only message type registered, so the actor treats any other
            // message as unhandled.
            Receive<RunSystemTestCmd>(cmd => HandleRunSystemTestCmd(cmd));
        }

        private void HandleRunSystemTestCmd(RunSystemTestCmd cmd)
        {
            try
            {
                #region Check Tasks
                #region Pending drafts

                // A JSON term query for Status equal to Draft, written with single quotes, which
                // is used only by the ticket query below.
                string queryDrafts = "{ 'term': { 'Status': 'Draft' } }";
                string[] resourceGroupsDrafts = new string[] { "admin" };

                // Get the tasks
                var taskResult = Common.ActorSystemRefs.TaskManager.AskSync<QueryTaskResult>(new QueryTaskCmd(null, resourceGroupsDrafts));
                // On a task query error the ticket query is skipped entirely, so at most one
                // failure message is sent per run.
                if (taskResult.Status == QueryTaskResult.StatusEnum.Error)
                {
                    var message = "Task Monitoring failed";
                    // Infor service Desk
                    ServiceDeskHelper.InformServiceDesk(message);
                    ServiceDeskHelper.InformIXNEVAN(message);
                }
                else
                {
                    // The two filters together drop Approved and Completed tasks. For example,
                    // tasks with statuses Draft, Approved and Completed leave only the Draft task.
                    List<global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Task> invalidTask = taskResult.QueryResult.Where(t => t.Status != TaskStatusEnum.Approved).ToList();
                    invalidTask = invalidTask.Where(t => t.Status != TaskStatusEnum.Completed).ToList();
                    long[] ticketList = invalidTask.Select(t => t.TickeId).ToArray();
                    Logger.Warn("QueryTickets start");
                    #region Draft query
                    // AskSync blocks this actor until the ticket manager replies, so queued
                    // messages wait behind the whole check.
                    var ticketResult = Common.ActorSystemRefs.TicketManager.AskSync<QueryTicketResult>(new QueryTicketCmd(resourceGroupsDrafts, queryDrafts, 0));

                    // Something went wrong
                    if (ticketResult.Status == QueryTicketResult.StatusEnum.Error)
                    {
                        var message = "Ticket Monitoring failed";
                        // Infor service Desk
                        ServiceDeskHelper.InformServiceDesk(message);
                        ServiceDeskHelper.InformIXNEVAN(message);
                    }
                    else
                    {
                        // Id.Value throws if a returned ticket has no Id. That exception lands in
                        // the catch below and is reported as a global failure.
                        List<global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket> invalidTicket = ticketResult.QueryResult.Where(t => ticketList.Contains(t.Id.Value)).ToList();

                    }
                    #endregion
                }

                #endregion

                #endregion Checi

            }
            catch (Exception e)
            {
                // Prefixing the actor's path name marks which actor logged the failure.
                Logger.Error(Self.Path.Name + ": Unhandled exception in HandleRunSystemTestCmd", e);
                var message = "Global Monitoring failed";
                // Infor service Desk
                ServiceDeskHelper.InformServiceDesk(message);
                ServiceDeskHelper.InformIXNEVAN(message);
            }
        }

        protected override void PreStart()
        {

        }

    }
}
