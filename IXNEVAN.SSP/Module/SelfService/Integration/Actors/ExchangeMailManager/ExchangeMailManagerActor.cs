/*
 * Polls an Exchange inbox through EWS and closes mail tasks whose replies carry a task marker. A
 * ReceiveMessagesCmd fetches inbox items, moves each to Deleted Items and queues a
 * MessageReceivedCmd holding its subject and body back to this actor. That handler finds a
 * "<Task>digits</Task>" marker and loads the task. It can store a case number on the ticket
 * through the child update-ticket actor, then marks the task Completed and tells the child
 * workflow actor. Both children are created in PreStart, and both handlers rely on them.
 * Exceptions are logged and swallowed, so no reply is ever sent.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.ExchangeMailManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow;
using IXNEVAN.SSP.Module.SelfService.Model.DataCookie;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using IXNEVAN.SSP.Services.Commands.UpdateTicket;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text.RegularExpressions;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.ExchangeMailManager
{
    public class ExchangeMailManagerActor : ReceiveActor
    {

        public static string CONST_NAME = "ExchangeMailManagerActor";
        private readonly ITaskService _taskService;
        private readonly IActorFactoryService _actorFactoryService;

        /// <summary>
        /// Child actors created in PreStart, named after this actor's path name plus a suffix.
        /// </summary>
        private IActorRef _workflowActor;
        private IActorRef _updateTicketActor;
        public ExchangeMailManagerActor(ITaskService taskService, IActorFactoryService actorFactoryService)
        {
            _taskService = taskService;

            _actorFactoryService = actorFactoryService;

            // Installs the two Receive handlers. Without this call the actor would handle no
            // messages at all.
            Become(ready);
        }

        #region handle lifecycle 

        protected override void PreStart()
        {
            _workflowActor = _actorFactoryService.CreateActor<Workflow.WorkflowActor>(Context, Self.Path.Name + "_WorkflowActor");
            _updateTicketActor = _actorFactoryService.CreateActor<UpdateTicket.UpdateTicketActor>(Context, Self.Path.Name + "_UpdateTicketActor");
        }

        #endregion

        private void HandleMessageReceivedCmd(MessageReceivedCmd cmd)
        {
            try
            {
                // Wrapping subject and body into one string lets a single regex search cover both,
                // so a marker in either place is found.
                string tmp = "<SUBJECT>" + cmd.Subject + "</SUBJECT>" + "<BODY>" + cmd.Body + "</BODY>";

                Regex SelfServiceCookie = new Regex(@"<Task>[0-9]+</Task>");
                if (SelfServiceCookie.IsMatch(tmp))                {

                    Console.WriteLine("SelfServiceCookie found.");

                    Console.WriteLine("SelfServiceCookie found.");


                    // Only the first marker is used. The matched text holds just the Task tags and
                    // digits, so stripping the tags leaves the number, e.g. "<Task>123</Task>"
                    // gives "123".
                    SimpleMailTaskCookie cookie = new SimpleMailTaskCookie(SelfServiceCookie.Match(tmp).Value.Replace("<SelfServiceCookie>", "").Replace("<Task>", "").Replace("</SelfServiceCookie>", "").Replace("</Task>", ""));

                    var task = _taskService.GetTask(cookie.TaskId);
                    if (task != null)
                    {
                        Logger.Debug("Task found " + cookie.TaskId);
                        // An already Completed task is skipped, so a second reply carrying the
                        // same marker does not fire the workflow again.
                        if (task.Status != TaskStatusEnum.Completed)
                        {
                            //hitta sak iddet
                            Regex caseNumberRegex = new Regex("Sak- (\\d+) -");
                            if (caseNumberRegex.IsMatch(tmp))
                            {
                                // The first match is trimmed of its prefix and suffix, so "Sak- 42
                                // -" becomes "42".
                                var sak_id =caseNumberRegex.Match(tmp).Value;
                                sak_id=sak_id.Replace("Sak- ","");
                                sak_id=sak_id.Replace(" -","");


                                // Waiting on Ask blocks this actor until the update actor answers.
                                // That ensures the case number is stored before the task is
                                // completed and the workflow is told.
                                _updateTicketActor.Ask(new UpdateTicketCommand(task.TickeId, null, new Workflow.WorkflowProcessModel { attribute = "caseNumber", value = sak_id }, 0)).Wait();
                            }

                            task.Status = TaskStatusEnum.Completed;
                            task.Result = "done";
                            // The task is saved as Completed with result "done" before the
                            // workflow actor is told.
                            _taskService.SaveTask(task);


                            Logger.Debug("Sending task done." + task.TickeId + ":" + cookie.TaskId+":"+task.WorkflowState);
                            // Fire-and-forget: passes the ticket id, task id, stored workflow
                            // state and the "MailTask" label.
                            _workflowActor.Tell(new TaskCompletedCommand(task.TickeId, cookie.TaskId, task.WorkflowState, "MailTask"));
                     
                            Logger.Debug("Task closed");
                        }
                        else
                        {
                            Logger.Debug("Task found but already Completed");
                        }
                    }
                    else
                    {
                        Logger.Debug("Task is missing.");
                        Console.WriteLine("Task is missing.");
                    }
                }
                else
                {
                    Console.WriteLine("this is not a selfservice message");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error in exchange",ex);
            }
        }
        private void ready()
        {
            Receive<ReceiveMessagesCmd>(cmd => HandleReceiveMessagesCmd(cmd));
            Receive<MessageReceivedCmd>(cmd => HandleMessageReceivedCmd(cmd));
        }

        private void HandleReceiveMessagesCmd(ReceiveMessagesCmd cmd)
        {
            try
            {
                // Any value other than exactly "true", including a missing setting, turns polling
                // off.
                if ("true".Equals(ConfigurationManager.AppSettings["ExchangeIntegrationEnabled"]))
                {
                    ExchangeService service = new ExchangeService(ExchangeVersion.Exchange2010);
                    service.TraceFlags = TraceFlags.None;
                    service.TraceEnabled = false;
                    service.Url = new System.Uri("https://mail.corp.example/EWS/Exchange.asmx");
                    service.UseDefaultCredentials = false;
                    service.Credentials = new WebCredentials(ConfigurationManager.AppSettings["ExchangeUsername"], ConfigurationManager.AppSettings["ExchangePassword"],"CORP");

                    FolderId Inbox = new FolderId(WellKnownFolderName.Inbox, new Mailbox("selfservice.internal@corp.example"));
                    // ItemView(200) caps each poll at 200 items. Anything beyond that waits for
                    // the next ReceiveMessagesCmd.
                    FindItemsResults<Item> findResults = service.FindItems(Inbox, new ItemView(200));
                    foreach (EmailMessage mess in findResults)
                    {
                        // Items returned by FindItems lack the body, so each is bound again with
                        // first-class properties, which include Body, plus one extended binary
                        // MAPI property.
                        EmailMessage message = EmailMessage.Bind(service, mess.Id);
                        PropertySet propertySet = new PropertySet(BasePropertySet.FirstClassProperties, new List<PropertyDefinitionBase> { new ExtendedPropertyDefinition(4115, MapiPropertyType.Binary) });
                        message = EmailMessage.Bind(service, message.Id, propertySet);
                        
                        // The message is moved to Deleted Items before it is processed. A message
                        // whose handling fails is therefore not picked up by a later poll.
                        message.Delete(DeleteMode.MoveToDeletedItems);
                        // Queued to this actor's own mailbox, so each message is handled after
                        // this poll loop has returned.
                        Self.Tell(new MessageReceivedCmd(message.Subject, message.Body));
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception inside the loop stops the rest of the batch. Items not yet reached
                // stay in the inbox for the next poll.
                Logger.Error("Error in HandleReceiveMessagesCmd", ex);
            }
        }
    }


}
