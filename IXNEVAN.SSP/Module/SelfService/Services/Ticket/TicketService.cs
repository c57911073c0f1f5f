/*
 * Stores, loads, lists and exports workflow tickets whose form data is kept as a JSON string in
 * Ticket.Json, and passes ticket and task events on to the ticket processor actor. Each method
 * resolves the ticket repository from the Autofac container when it is called, so the service
 * holds no data-access state of its own. The JSON-request SaveTicket is the main write path. It
 * stamps sender fields, updates or inserts the row, and then calls SendTicketEvent.
 * SendTicketEvent either resets a ticket to Draft in place or posts a command to the actor without
 * waiting for it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Script.Serialization;
using Akka.Actor;
using Autofac;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Exceptions;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Model.Models;
using IXNEVAN.SSP.Model.Requests;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Task;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Tickets;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXNEVAN.SSP.Common.Logging;

namespace IXNEVAN.SSP.Module.SelfService.Services.Ticket
{
    /// <summary>
    /// Ticket service that works on one repository per call; the only instance state is the
    /// workflow service and the directory domain.
    /// </summary>
    public class TicketService : IOldTicketService
    {
        /// <summary>
        /// Used only by the clean-up branch of SendTicketEvent, to load the process whose
        /// attributes are reset in the ticket JSON.
        /// </summary>
        private readonly Workflow.IWorkflowService _workflowService;
        /// <summary>
        /// The directory domain passed to ActiveDirectoryHelper when user names are turned into
        /// display names.
        /// </summary>
        private string domain = "corp";

        public TicketService(Workflow.IWorkflowService workflowService)
        {
            _workflowService = workflowService;
            // This replaces the "corp" initializer. If the Domain app setting is absent,
            // ConfigurationManager returns null, and lookups then receive a null domain.
            domain = ConfigurationManager.AppSettings["Domain"];
        }

        /// <summary>
        /// Loads the ticket first, so a missing id raises EntityNotFoundException instead of
        /// reaching repository.Delete.
        /// </summary>
        public virtual void DeleteTicket(long ticketId, SharePointHeadersModel getSpRequestInfo)
        {
            var repository = AutofacHelper.Container.Resolve<global::IXNEVAN.SSP.Data.Interfaces.IRepository<Model.Domain.Ticket>>();
            var ticket = repository.GetById(ticketId);
            if (ticket == null)
                throw new EntityNotFoundException<Model.Domain.Ticket>(ticketId);
            repository.Delete(ticket);
        }

        /// <summary>
        /// A taskId of 0 means a ticket-level event; any other value routes the event to that task.
        /// The ticket is always loaded first, so an unknown ticketId throws before any work is
        /// done.
        /// </summary>
        public virtual void SendTicketEvent(SharePointHeadersModel sharePointHeadersModel, long ticketId, string ticketEvent, string tenantKey, long taskId = 0)
        {
            var repository = AutofacHelper.Container.Resolve<global::IXNEVAN.SSP.Data.Interfaces.IRepository<Model.Domain.Ticket>>();
            var ticket = repository.GetById(ticketId);
            if (ticket == null)
                throw new EntityNotFoundException<Model.Domain.Ticket>(ticketId);

            if (taskId == 0)
            {
                // Clean up
                if (ticketEvent != null && ticketEvent.Contains("clean"))
                {
                    // Task and mail-log rows for the ticket are removed with raw SQL before the
                    // JSON is reset, so the ticket restarts without earlier task history.
                    repository.GetContext().ExecuteSqlCommand("delete from tasks where TickeId = {0}", false, null, ticketId);
                    repository.GetContext().ExecuteSqlCommand("delete from maillog where TickeId = {0}", false, null, ticketId);
                    dynamic jsonObject = JObject.Parse(ticket.Json);
                    var process = _workflowService.LoadProcess(ticket.DocumentType, ticket.WorkflowGuid, null, tenantKey);
                    // Every attribute name the workflow process declares is written into the
                    // ticket JSON as false, adding the key if it is missing. Example: attributes
                    // {approved, sent} on {"approved":true} give {"approved":false,"sent":false}.
                    foreach (string key in process.Process.GetAttributes())
                        jsonObject[key] = false;
                    ticket.Json = Convert.ToString(jsonObject.ToString(Formatting.None));
                    ticket.Status = TicketStatusEnum.Draft;
                    repository.Update(ticket);
                }
                else
                {
                    // Tell is fire-and-forget with NoSender, so the method returns before the
                    // actor handles the event, and no reply or failure comes back to the caller.
                    ActorSystemRefs.TicketProcessor.Tell(new TicketEventCommand(ticketId, ticketEvent, tenantKey), ActorRefs.NoSender);
                }
            }
            else
            {
                // The event text is not inspected here, so even a "clean" event with a task id
                // goes to the actor as a task event.
                ActorSystemRefs.TicketProcessor.Tell(new TaskEventCommand(ticketId, taskId, ticketEvent, tenantKey), ActorRefs.NoSender);
            }
        }

        /// <summary>
        /// Reads manager.UserKey from the dynamic entity and returns "" when manager or UserKey is
        /// null. Any exception raised by the dynamic member access is logged and also yields "".
        /// </summary>
        private string getManager(dynamic entityObject)
        {
            try
            {
                if (entityObject.manager != null)
                {
                    if (entityObject.manager.UserKey != null)
                    {
                        return entityObject.manager.UserKey;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error("Cannnot get manager", ex);
            }


            return "";
        }


        /// <summary>
        /// lock(this) serializes concurrent saves made through the same service instance. The
        /// JSON-request overload below does not take this lock.
        /// </summary>
        public virtual Model.Domain.Ticket SaveTicket(SharePointHeadersModel sharePointHeadersModel, Model.Domain.Ticket ticket)
        {
            lock (this)
            {
                return _SaveTicket(ticket);
            }
        }

        /// <summary>
        /// If the ticket has an Id that matches a stored row, this copies eight fields onto that
        /// row and updates it. Fields not listed, such as WorkflowGuid, keep their stored values.
        /// If there is no Id, or no row matches it, a new ticket is inserted instead, and the
        /// incoming Id is not carried over.
        /// </summary>
        private Model.Domain.Ticket _SaveTicket(Model.Domain.Ticket ticket)
        {
            var repository = AutofacHelper.Container.Resolve<global::IXNEVAN.SSP.Data.Interfaces.IRepository<Model.Domain.Ticket>>();


            try
            {
                if (ticket.Id != null)
                {
                    var entity = repository.GetById(ticket.Id.Value);

                    if (entity != null)
                    {
                        entity.DocumentType = ticket.DocumentType;
                        entity.DocumentName = ticket.DocumentName;
                        entity.Title = ticket.Title;
                        entity.Json = ticket.Json;
                        entity.Manager = ticket.Manager;
                        entity.CurrentOwner = ticket.CurrentOwner;
                        entity.WorkflowState = ticket.WorkflowState;
                        entity.Status = ticket.Status;
                        repository.Update(entity);
                        return entity;

                    }
                }



                var ti = new Model.Domain.Ticket
                {
                    DocumentType = ticket.DocumentType,
                    DocumentName = ticket.DocumentName,
                    Title = ticket.Title,
                    Json = ticket.Json,
                    Manager = ticket.Manager,
                    CurrentOwner = ticket.CurrentOwner,
                    WorkflowState = ticket.WorkflowState,
                    Status = ticket.Status,
                    RowUpdatedBy = "missing",
                    RowCreatedBy = "missing"

                };

                repository.Insert(ti);

                return ti;
            }
            catch (Exception ex)
            {
                Logger.Fatal(ex.ToString(), ex);
                // A bare throw rethrows the original exception with its stack trace after the
                // fatal log entry.
                throw;
            }

        }

        /// <summary>
        /// Returns "FirstName LastName" for a user found in the configured domain, and otherwise
        /// returns the raw username, so the result is never null unless the username is.
        /// </summary>
        private string makeStr(string username)
        {
            ActiveDirectoryUser user = ActiveDirectoryHelper.GetUser(this.domain, username);
            if (user != null)
            {
                return user.FirstName + " " + user.LastName;
            }
            else
            {
                return username;
            }
        }


        /// <summary>
        /// Document is deserialized into the request metadata, and Entity is the ticket JSON
        /// itself. Changes made to jsonObject before the save are persisted in Ticket.Json.
        /// </summary>
        public virtual Model.Domain.Ticket SaveTicket(JsonRequest jsonRequest, SharePointHeadersModel sharePointHeadersModel, string tenantKey)
        {
            Logger.Warn("SaveTicket start");
            Model.Domain.Ticket returnTicket = null;
            try
            {
                var repository = AutofacHelper.Container.Resolve<global::IXNEVAN.SSP.Data.Interfaces.IRepository<Model.Domain.Ticket>>();

                JavaScriptSerializer js = new JavaScriptSerializer();
                DocumentInfoRequest documentModel = js.Deserialize<DocumentInfoRequest>(jsonRequest.Document);
                dynamic jsonObject = JObject.Parse(jsonRequest.Entity);
                Logger.Warn("det gick att ta emot data!!");

                // An hr_done event records the acting user in the hr sender fields, and a
                // manager_done event does the same in the plain sender fields. Each stores the raw
                // name twice and the display name once.
                if (documentModel.EventType == "hr_done")
                {
                    jsonObject.hrSender = documentModel.Username;
                    jsonObject.hrSenderKey = documentModel.Username;
                    jsonObject.hrSenderStr = makeStr(documentModel.Username);

                }

                if (documentModel.EventType == "manager_done")
                {
                    jsonObject.sender = documentModel.Username;
                    jsonObject.senderKey = documentModel.Username;
                    jsonObject.senderStr = makeStr(documentModel.Username);
                }

                // The JSON id decides between update and insert. If the id property is missing or
                // null, a new Draft ticket is created.
                int? id = jsonObject.id;
                if (id.HasValue)
                {
                    Logger.Warn("jag fick ett id");
                    Model.Domain.Ticket ticket = repository.GetById(id.Value);

                    // If an id is given but no row matches, returnTicket stays null. The
                    // returnTicket.Id access below then throws, and the catch logs and rethrows
                    // the exception.
                    if (ticket != null)
                    {
                        // The update refreshes the JSON, manager, updater, title and workflow guid
                        // only. Status, DocumentType and testMode keep their stored values.
                        ticket.Json = Convert.ToString(jsonObject.ToString(Formatting.None));
                        ticket.Manager = this.getManager(jsonObject);
                        ticket.RowUpdatedBy = documentModel.Username;
                        ticket.Title = documentModel.Title;
                        ticket.WorkflowGuid = documentModel.WorkflowGuid;
                        repository.Update(ticket);
                        returnTicket = ticket;
                    }
                }
                else
                {
                    // testMode is written both into the JSON and onto the row, and the list
                    // queries filter on the row value.
                    jsonObject.testMode = jsonRequest.testMode;
                    string manager = this.getManager(jsonObject);
                    string managerStr = ActiveDirectoryHelper.getNiceName(domain, manager);
                    Model.Domain.Ticket newTicket = new Model.Domain.Ticket
                    {
                        Json = Convert.ToString(jsonObject.ToString(Formatting.None)),
                        Manager = manager,
                        ManagerStr = managerStr,
                        RowCreatedBy = sharePointHeadersModel.Username,
                        Title = documentModel.Title,
                        WorkflowGuid = documentModel.WorkflowGuid,
                        DocumentType = documentModel.Type,
                        DocumentName = documentModel.Name,
                        Status = TicketStatusEnum.Draft,
                        testMode = jsonRequest.testMode

                    };

                    repository.Insert(newTicket);
                    returnTicket = newTicket;
                }


                Logger.Warn("time to create ticket event, documentModel.TaskId:" + documentModel.TaskId);
                long taskId = 0;
                // A numeric TaskId sends a task event, and anything else sends a ticket event with
                // taskId 0. Example: "42" gives task 42, while "" or "abc" gives a ticket event.
                // "0" parses but behaves like a ticket event. A ticket-level event containing
                // "clean" then resets the JSON that was just saved.
                if (long.TryParse(documentModel.TaskId, out taskId))
                {
                    Logger.Warn("we have a taskid:" + taskId + " and a EventType:" + documentModel.EventType);
                    // Id.Value assumes the repository has set the Id after Update or Insert,
                    // because SendTicketEvent reloads the ticket by that id.
                    SendTicketEvent(null, returnTicket.Id.Value, documentModel.EventType, tenantKey, taskId);
                }
                else
                {
                    Logger.Warn("Normal save with EventType:" + documentModel.EventType);
                    SendTicketEvent(null, returnTicket.Id.Value, documentModel.EventType, tenantKey, 0);
                }


                return returnTicket;
            }
            catch (Exception ex)
            {
                Logger.Warn("SaveTicket service fatal error");
                Logger.Fatal(ex.ToString(), ex);
                throw;
            }
        }


        public virtual string GetTicketExport(SharePointHeadersModel sharePointHeadersModel, long id)
        {
            var repository = AutofacHelper.Container.Resolve<global::IXNEVAN.SSP.Data.Interfaces.IRepository<Model.Domain.Ticket>>();

            // TableNoTracking reads the row without tracking it. The entity is only used to parse
            // its JSON.
            var ticket = repository.TableNoTracking.FirstOrDefault(x => x.Id == id);

            if (ticket == null)
                throw new EntityNotFoundException<Model.Domain.Ticket>(id);

            dynamic anyObject = JObject.Parse(ticket.Json);
            // The parsed ticket JSON is passed as a dynamic object to the export helper, which
            // builds the returned string.
            return Helpers.AditroExport.generate(anyObject);

        }

        public virtual Model.Domain.Ticket GetTicket(SharePointHeadersModel sharePointHeadersModel, long id)
        {
            var repository = AutofacHelper.Container.Resolve<global::IXNEVAN.SSP.Data.Interfaces.IRepository<Model.Domain.Ticket>>();

            // The returned ticket is untracked, so changes to it are only stored by passing it to
            // SaveTicket, which reloads the row by Id.
            var ticket = repository.TableNoTracking.FirstOrDefault(x => x.Id == id);

            if (ticket == null)
                throw new EntityNotFoundException<Model.Domain.Ticket>(id);

            return ticket;
        }

        public virtual List<Model.Domain.Ticket> GetDrafts(SharePointHeadersModel sphModel, int testMode)
        {
            var repository = AutofacHelper.Container.Resolve<global::IXNEVAN.SSP.Data.Interfaces.IRepository<Model.Domain.Ticket>>();

            // Drafts created by the calling user in the given test mode. The user name comparison
            // is written as case-insensitive.
            return repository.TableNoTracking.Where(x =>
                    x.RowCreatedBy.Equals(sphModel.Username, StringComparison.InvariantCultureIgnoreCase)
                    && x.Status == TicketStatusEnum.Draft
                    && x.testMode == testMode
            )
                .ToList();
        }

        public virtual List<Model.Domain.Ticket> GetWaiting(SharePointHeadersModel sphModel, int testMode)
        {
            var repository = AutofacHelper.Container.Resolve<global::IXNEVAN.SSP.Data.Interfaces.IRepository<Model.Domain.Ticket>>();

            // Tickets created by the calling user that are Submitted or in Review, for the given
            // test mode.
            return repository.TableNoTracking.Where(x =>
                        x.RowCreatedBy.Equals(sphModel.Username, StringComparison.InvariantCultureIgnoreCase)
                 &&
                        (x.Status == TicketStatusEnum.Submitted || x.Status == TicketStatusEnum.Review)
                  && x.testMode == testMode

            )
                .ToList();
        }

        public virtual List<Model.Domain.Ticket> GetSubmitted(SharePointHeadersModel sphModel, int testMode)
        {
            var repository = AutofacHelper.Container.Resolve<global::IXNEVAN.SSP.Data.Interfaces.IRepository<Model.Domain.Ticket>>();

            // Uses the same creator, status (Submitted or Review) and testMode filter as
            // GetWaiting.
            return repository.TableNoTracking.Where(x =>
                     x.RowCreatedBy.Equals(sphModel.Username, StringComparison.InvariantCultureIgnoreCase)
                  &&
                     (x.Status == TicketStatusEnum.Submitted || x.Status == TicketStatusEnum.Review)
                     && x.testMode == testMode
            )
            .ToList();
        }

        public virtual List<Model.Domain.Ticket> GetReview(SharePointHeadersModel sphModel, int testMode)
        {
            var repository = AutofacHelper.Container.Resolve<global::IXNEVAN.SSP.Data.Interfaces.IRepository<Model.Domain.Ticket>>();

            // Tickets created by the calling user that are currently in Review, for the given test
            // mode.
            return repository.TableNoTracking.Where(x =>
                     x.RowCreatedBy.Equals(sphModel.Username, StringComparison.InvariantCultureIgnoreCase)
                     && x.Status == TicketStatusEnum.Review
                     && x.testMode == testMode
            )
                .ToList();
        }

        public virtual List<Model.Domain.Ticket> GetApprovals(SharePointHeadersModel sphModel, int testMode)
        {
            var repository = AutofacHelper.Container.Resolve<global::IXNEVAN.SSP.Data.Interfaces.IRepository<Model.Domain.Ticket>>();

            // Selected by CurrentOwner rather than creator, so this returns Review tickets waiting
            // on the calling user, whoever created them.
            return repository.TableNoTracking.Where(x =>
                     x.CurrentOwner.Equals(sphModel.Username, StringComparison.InvariantCultureIgnoreCase)
                     && x.Status == TicketStatusEnum.Review
                     && x.testMode == testMode
            )
                .ToList();
        }
    }
}
