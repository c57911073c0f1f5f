/*
 * Implements the ticket service by sending commands to actors for tickets, permissions, tasks,
 * logs, users and ticket processing. Reads use a blocking ask and return once the reply arrives;
 * most writes and events are sent with Tell, so the method returns before the work is done. Saving
 * a ticket from a client request parses the document and entity JSON, stamps sender and manager
 * fields, then updates or inserts the ticket. After that it sends a ticket or task event through
 * SendTicketEvent. Listing methods first turn the user into roles, then ask the ticket manager for
 * tickets visible to those roles and filter the results by status.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Akka.Actor;
using AkkaHelper;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Exceptions;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Model.Models;
using IXNEVAN.SSP.Model.Requests;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Task;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TaskManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Tickets;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.UserManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Services.Workflow;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Services.Ticket
{
    public class ActorTicketService : ITicketService
    {
        private readonly IWorkflowService _workflowService;
        /// <summary>
        /// User name read from the AdminUsername app setting. InsertTicket grants this user write
        /// permission on every ticket it inserts; the value is null if the setting is missing.
        /// </summary>
        private string _admin = "";
        /// <summary>
        /// Domain from app settings, passed to every directory lookup that turns a user name into a
        /// display name.
        /// </summary>
        private string domain = "";

        public ActorTicketService(IWorkflowService workflowService)
        {
            _admin = ConfigurationManager.AppSettings["AdminUsername"];
            _workflowService = workflowService;
            domain = ConfigurationManager.AppSettings["Domain"];
        }

        /// <summary>
        /// Both asks are awaited in order, so the ticket's permissions are fully removed before the
        /// delete command is sent.
        /// </summary>
        public virtual void DeleteTicket(long id, SharePointHeadersModel getSpRequestInfo)
        {
            // First do cleanup permissons to ticket id
            ActorSystemRefs.PermissionsManager.Ask(new RemovePermissionCmd("ticket", id)).Wait();

            // Perform delete
            ActorSystemRefs.TicketManager.Ask(new DeleteTicketCmd(id)).Wait();
        }

        public void ReplayProcess(long ticketId, string processGuid, string tenantKey)
        {
            // Tell does not wait for a reply, so this returns before the replay has run and never
            // reports its outcome.
            ActorSystemRefs.TicketProcessor.Tell(new ReplayProcessCommand(ticketId, processGuid, tenantKey));
        }

        /// <summary>
        /// The ticket is loaded first, so an unknown id throws before any command is sent. With a
        /// taskId of 0, an event whose name contains "clean" resets the ticket locally, and any
        /// other event goes to the processor as a ticket event. A non-zero taskId always sends a
        /// task event.
        /// </summary>
        public virtual void SendTicketEvent(SharePointHeadersModel sharePointHeadersModel, long ticketId, string ticketEvent, string tenantKey, long taskId = 0, string wguid = null)
        {
            var ticket = GetTicketById(sharePointHeadersModel, ticketId);

            if (ticket == null)
                throw new EntityNotFoundException<Model.Domain.Ticket>(ticketId);

            // A null headers model, as SaveTicket passes, makes the update below run with a null
            // user id.
            string userId = sharePointHeadersModel != null ? sharePointHeadersModel.Username : null;

            if (wguid != null)
            {
                // This is how the clients changes/sets process Guid
                ticket.WorkflowGuid = wguid;
                // If wguid is given and the event also cleans, the ticket is updated twice: once
                // here and once after the reset below.
                UpdateTicket(userId, ticket);
            } else {
                // Just take what's already stored in the ticket
                wguid = ticket.WorkflowGuid;
            }

            if (taskId == 0)
            {
                // Contains matches any substring, so an event named "cleanup" or "clean_all" also
                // takes this reset branch.
                if (ticketEvent != null && ticketEvent.Contains("clean"))
                {
                    // Clean all tasks
                    ActorSystemRefs.TaskManager.Tell(new DeleteAllTasksCmd(ticketId));

                    // Clean all logs
                    ActorSystemRefs.LogManager.Tell(new DeleteAllLogsCmd(ticketId));

                    // Reset Json data for values
                    dynamic d = JObject.Parse(ticket.Json);
                    // The process loaded for the ticket's document type and workflow guid decides
                    // which JSON attributes are reset. Attributes missing from the JSON are added
                    // with the value false.
                    var wpmodel = _workflowService.LoadProcess(ticket.DocumentType, wguid, null, tenantKey);
                    foreach (var attr in wpmodel.Process.GetAttributes())
                    {
                        d[attr] = false;
                    }
                    ticket.Json = d.ToString(Formatting.None);

                    // The reset puts the ticket back into Draft, so GetDrafts lists it again.
                    ticket.Status = TicketStatusEnum.Draft;

                    // Store changed to ticket
                    UpdateTicket(userId, ticket);
                }
                else
                {
                    // Tasks and logs above are only cleaned in the reset branch; a plain ticket
                    // event leaves them in place.
                    ActorSystemRefs.TicketProcessor.Tell(new TicketEventCommand(ticketId, ticketEvent, tenantKey));
                }
            }
            else
            {
                ActorSystemRefs.TicketProcessor.Tell(new TaskEventCommand(ticketId, taskId, ticketEvent, tenantKey));
            }
        }
        private string getManagerKey(dynamic entityObject)
        {
            try
            {
                if (entityObject.manager != null)
                {
                    if (entityObject.manager.UserKey != null)
                    {
                        string key = entityObject.manager.UserKey;
                        if (!string.IsNullOrEmpty(key))
                        {
                            string[] splitted = key.Split(new char[] { '\\' });
                            if (splitted.Length > 1)
                            {
                                key = splitted[1];
                            }
                        }
                        return key;
                    }
                }
            }
            catch (Exception x)
            {
                Logger.Error("Cannnot get manager", x);
            }
            return "";
        }
        /// <summary>
        /// Same extraction as getManagerKey, but the property is picked by the name argument
        /// through the indexer. SaveTicket uses it with "localHr".
        /// </summary>
        private string getOtherUserKey(string name, dynamic entityObject)
        {
            try
            {
                if (entityObject[name] != null)
                {
                    if (entityObject[name].UserKey != null)
                    {
                        string key = entityObject[name].UserKey;
                        if (!string.IsNullOrEmpty(key))
                        {
                            string[] splitted = key.Split(new char[] { '\\' });
                            if (splitted.Length > 1)
                            {
                                key = splitted[1];
                            }
                        }
                        return key;
                    }
                }
            }
            catch (Exception x)
            {
                Logger.Error("Cannnot get user", x);
            }
            return "";
        }
        /// <summary>
        /// Has three paths. If the id exists and the ticket is found, nine fields are copied onto
        /// the stored ticket and it is updated without adding permissions. If the id is set but no
        /// ticket is found, a new ticket keeps that id and is inserted with write access for each
        /// user in the headers model. If there is no id, a ticket is inserted that only the admin
        /// gets permission on.
        /// </summary>
        public Model.Domain.Ticket SaveTicket(SharePointHeadersModel sharePointHeadersModel, Model.Domain.Ticket ticket)
        {
            try
            {
                Model.Domain.Ticket _ticket;
                if (ticket.Id.HasValue)
                {
                    var ticket2 = GetTicketById(sharePointHeadersModel, ticket.Id.Value);
                    if (ticket2 != null)
                    {
                        ticket2.DocumentType = ticket.DocumentType;
                        ticket2.DocumentName = ticket.DocumentName;
                        ticket2.Title = ticket.Title;
                        ticket2.Json = ticket.Json;
                        ticket2.Manager = ticket.Manager;
                        ticket2.ManagerStr = ticket.ManagerStr;
                        ticket2.CurrentOwner = ticket.CurrentOwner;
                        ticket2.WorkflowState = ticket.WorkflowState;
                        ticket2.Status = ticket.Status;
                        // WorkflowGuid and the row audit fields of the stored ticket are not
                        // overwritten on this path; only the nine fields above change.
                        UpdateTicket(null, ticket2);
                        return ticket2;
                    }
                    else
                    {
                        _ticket = new Model.Domain.Ticket
                        {
                            Id = ticket.Id,
                            DocumentType = ticket.DocumentType,
                            DocumentName = ticket.DocumentName,
                            Title = ticket.Title,
                            Json = ticket.Json,
                            Manager = ticket.Manager,
                            ManagerStr = ticket.ManagerStr,
                            CurrentOwner = ticket.CurrentOwner,
                            WorkflowState = ticket.WorkflowState,
                            Status = ticket.Status,
                            WorkflowGuid = ticket.WorkflowGuid,
                            RowUpdatedBy = ticket.RowUpdatedBy,
                            RowUpdatedByStr = ticket.RowUpdatedByStr,
                            RowCreatedBy = ticket.RowCreatedBy,
                            RowCreatedByStr = ticket.RowCreatedByStr,
                            RowCreatedDtUtc = ticket.RowCreatedDtUtc,
                            RowUpdatedDtUtc = ticket.RowUpdatedDtUtc,
                            testMode = ticket.testMode
                        };
                        // InsertTicket replaces the Id with the one the ticket manager returns
                        // when the insert status is OK.
                        InsertTicket(sharePointHeadersModel.Users.ToArray(), _ticket);
                        return _ticket;
                    }
                }
                else
                {
                    // This path copies fewer fields: WorkflowGuid, the display-name fields, the
                    // timestamps and testMode are left at their defaults.
                    _ticket = new Model.Domain.Ticket
                    {
                        DocumentType = ticket.DocumentType,
                        DocumentName = ticket.DocumentName,
                        Title = ticket.Title,
                        Json = ticket.Json,
                        Manager = ticket.Manager,
                        ManagerStr = ticket.ManagerStr,
                        CurrentOwner = ticket.CurrentOwner,
                        WorkflowState = ticket.WorkflowState,
                        Status = ticket.Status,
                        RowUpdatedBy = ticket.RowUpdatedBy,
                        RowCreatedBy = ticket.RowCreatedBy,
                    };
                    InsertTicket(null, _ticket);
                    return _ticket;
                }
            }
            catch (Exception x)
            {
                // Every failure is logged as fatal and rethrown unchanged to the caller.
                Logger.Fatal(x.ToString(), x);
                throw;
            }
        }
        /// <summary>
        /// Builds "FirstName LastName" from the directory entry. If the user is not found, it
        /// returns the user name as given.
        /// </summary>
        private string makeStr(string username)
        {
            var ad = ActiveDirectoryHelper.GetUser(domain, username);
            
            if (ad != null)
            {
                return ad.FirstName + " " + ad.LastName;
            }
            return username;
        }
        /// <summary>
        /// Blocks until the ticket manager replies. Any status other than OK is treated as not
        /// found and returns null, which the public methods turn into EntityNotFoundException.
        /// </summary>
        private Model.Domain.Ticket GetTicketById(SharePointHeadersModel sharePointHeadersModel, long id)
        {
            var r = StaticAkkaHelper.AskSync<LoadTicketResult>(ActorSystemRefs.TicketManager, new LoadTicketCmd(id));
            if (r.Status == LoadTicketResult.StatusEnum.OK)
                return r.Ticket;
            return null;
        }

        /// <summary>
        /// The update is sent with Tell and is not awaited, so the method returns before the ticket
        /// manager has stored the change. Write permissions are only added when a user array is
        /// passed.
        /// </summary>
        private void UpdateTicket(string userId, Model.Domain.Ticket ticket, string[] userArray = null)
        {
            ActorSystemRefs.TicketManager.Tell(new UpdateTicketCmd(userId, ticket));
            if (userArray != null)
            {
                for (var i = 0; i < userArray.Length; i++)
                {
                    ActorSystemRefs.PermissionsManager.Tell(
                        new AddPermissionCmd(userArray[i], "ticket", ticket.Id.Value,
                            Permission.PermissionEnum.Write));
                }
            }            
        }

        /// <summary>
        /// The insert is a blocking ask because the permission commands below, and any events sent
        /// later by SaveTicket, need the Id the insert assigns.
        /// </summary>
        private void InsertTicket(string[] userArray, Model.Domain.Ticket ticket)
        {
            var r = StaticAkkaHelper.AskSync<InsertTicketResult>(ActorSystemRefs.TicketManager, new InsertTicketCmd(ticket));
            if (r.Status == InsertTicketResult.StatusEnum.OK)
                ticket.Id = r.Id;
            // Each listed user gets write permission, and the admin always gets it too. So a list
            // of two users sends three permission commands.
            if (userArray != null)
            {
                for (var i = 0; i < userArray.Length; i++)
                {
                    ActorSystemRefs.PermissionsManager.Tell(
                        new AddPermissionCmd(userArray[i], "ticket", ticket.Id.Value,
                            Permission.PermissionEnum.Write));
                }
            }
            ActorSystemRefs.PermissionsManager.Tell(
                new AddPermissionCmd(_admin, "ticket", ticket.Id.Value,
                    Permission.PermissionEnum.Write));
        }

        /// <summary>
        /// Returns the user's groups as role strings when the user manager answers OK with
        /// properties. For example, groups ["hr","staff"] give {"hr","staff"}; the user id itself
        /// is not added in that case. Any other reply falls back to a one-element array holding
        /// only the user id.
        /// </summary>
        private string[] queryRoles(string userId)
        {
            string[] roles = null;            
            QueryUserResult _roles = StaticAkkaHelper.AskSync<QueryUserResult>(ActorSystemRefs.UserManager, new QueryUserCmd(userId));
            if (_roles.Status == QueryUserResult.StatusEnum.OK && _roles.QueryResult != null && _roles.QueryResult.Properties != null)
            {
                var lstRoles = new List<string>();
                foreach (var obj in _roles.QueryResult.Properties.groups)
                {
                    lstRoles.Add(obj.ToString());
                }
                roles = lstRoles.ToArray();
                Logger.Warn("QueryTickets roles");
            }
            else
            {
                roles = new string[] { userId };
            }
            return roles;
        }

        /// <summary>
        /// A status other than OK gives an empty list, so callers can filter the result without
        /// checking for null.
        /// </summary>
        private List<Model.Domain.Ticket> QueryTickets(string[] roles, string query, int testMode)
        {
            Logger.Warn("QueryTickets start");
            var r = StaticAkkaHelper.AskSync<QueryTicketResult>(ActorSystemRefs.TicketManager, new QueryTicketCmd(roles, query, testMode));
            if (r.Status == QueryTicketResult.StatusEnum.OK)
                return r.QueryResult;
            return new List<Model.Domain.Ticket>();
        }
        /// <summary>
        /// Handles a client save. The document part is deserialised into the request model and the
        /// entity part is parsed as a dynamic JObject. Events "hr_done" and "manager_done" stamp
        /// the document's user into sender fields before the entity is stored. An entity id means
        /// update and no id means insert. Afterwards an event is sent for the saved ticket, as a
        /// task event when the document carries a numeric TaskId.
        /// </summary>
        public virtual Model.Domain.Ticket SaveTicket(JsonRequest jsonRequest, SharePointHeadersModel sharePointHeadersModel, string tenantKey)
        {
            Logger.Warn("SaveTicket start");
            // The display name of the header user is looked up once and used for the updated-by
            // and created-by names on both paths.
            var nicename = ActiveDirectoryHelper.getNiceName(domain, sharePointHeadersModel.Username);
            Model.Domain.Ticket _returnTicket = null;
            try
            {
                var js = new System.Web.Script.Serialization.JavaScriptSerializer();
                DocumentInfoRequest documentModel = js.Deserialize<DocumentInfoRequest>(jsonRequest.Document);
                // The sender comes from the document body, not from the headers, and can differ
                // from the header user whose name is stamped as updater.
                var sender = documentModel.Username;
                dynamic jsonEntity = JObject.Parse(jsonRequest.Entity);

                if (documentModel.EventType == "hr_done")
                {
                    jsonEntity.hrSender = documentModel.Username;
                    jsonEntity.hrSenderKey = documentModel.Username;
                    jsonEntity.hrSenderStr = makeStr(documentModel.Username);
                }

                if (documentModel.EventType == "manager_done")
                {
                    jsonEntity.sender = documentModel.Username;
                    jsonEntity.senderKey = documentModel.Username;
                    jsonEntity.senderStr = makeStr(documentModel.Username);
                }
                // A missing or null id in the entity converts to a null int?, which selects the
                // insert path.
                int? id = jsonEntity.id;

                if (id.HasValue)
                {
                    Logger.Warn("id.HasValue");
                    var ticket = GetTicketById(null, id.Value);
                    // If no stored ticket matches the id, nothing is updated and _returnTicket
                    // stays null. The event step below then reads its Id, so the call ends in an
                    // exception that the catch logs and rethrows.
                    if (ticket != null)
                    {
                        string manager = getManagerKey(jsonEntity);
                        // An entity without a usable manager key leaves the stored manager
                        // unchanged.
                        if (!string.IsNullOrEmpty(manager))
                        {
                            ticket.Manager = manager;
                            ticket.ManagerStr = ActiveDirectoryHelper.getNiceName(domain, manager);
                        }
                        // The whole stored JSON is replaced by the request's entity, including the
                        // sender fields stamped above.
                        ticket.Json = jsonEntity.ToString(Formatting.None);
                        ticket.RowUpdatedBy = sharePointHeadersModel.Username;
                        ticket.RowUpdatedByStr = nicename;
                        ticket.RowUpdatedDtUtc = DateTime.Now;
                        ticket.Title = documentModel.Title;
                        ticket.WorkflowGuid = documentModel.WorkflowGuid;
                        // Status and DocumentType are not changed on update; only the event sent
                        // below can move the ticket forward.
                        UpdateTicket(sender, ticket);
                        _returnTicket = ticket;
                    }
                }
                else
                {
                    Logger.Warn("not id.HasValue");
                    // testMode is written both into the entity JSON and onto the ticket itself.
                    jsonEntity.testMode = jsonRequest.testMode;
                    var ticket = new Model.Domain.Ticket
                    {
                        Json = jsonEntity.ToString(Formatting.None),
                        RowCreatedBy = sharePointHeadersModel.Username,
                        RowCreatedByStr = nicename,
                        RowUpdatedBy = sharePointHeadersModel.Username,
                        RowUpdatedByStr = nicename,
                        RowCreatedDtUtc = DateTime.Now,
                        RowUpdatedDtUtc = DateTime.Now,
                        Title = documentModel.Title,
                        WorkflowGuid = documentModel.WorkflowGuid
                    };

                    ticket.DocumentType = documentModel.Type;
                    ticket.DocumentName = documentModel.Name;

                    ticket.Status = TicketStatusEnum.Draft;
                    ticket.testMode = jsonRequest.testMode;

                    Logger.Warn("Manager stuff");
                    string manager = getManagerKey(jsonEntity);
                    if (!string.IsNullOrEmpty(manager))
                    {
                        ticket.Manager = manager;
                        ticket.ManagerStr = ActiveDirectoryHelper.getNiceName(domain, manager);
                    }
                    else
                    {
                        // With no manager in the entity, the header user becomes the manager of
                        // the new ticket.
                        ticket.Manager = sharePointHeadersModel.Username;
                        ticket.ManagerStr = nicename;
                    }
                    Logger.Warn("Manager has been set");

                    // The document sender, and the local HR user if the entity names one, get
                    // write access. InsertTicket adds the admin on top of these.
                    List<string> permissions = new List<string>();
                    permissions.Add(sender);

                    string hr = getOtherUserKey("localHr", jsonEntity);
                    if (!string.IsNullOrEmpty(hr))
                        permissions.Add(hr);

                    Logger.Warn("about to insert ticket");
                    InsertTicket(permissions.ToArray(), ticket);
                    _returnTicket = ticket;
                }
                Logger.Warn("done if");

                long taskId = 0;
                Logger.Warn("time to create ticket event, documentModel.TaskId:" + documentModel.TaskId);
                // TryParse fails on a null or non-numeric TaskId, which gives a plain ticket
                // event. A TaskId of "0" parses but passes 0, which SendTicketEvent also handles
                // as a ticket event.
                if (long.TryParse(documentModel.TaskId, out taskId))
                {
                    //This is just an saveandnext event, pass trough the EventType.
                    Logger.Warn("we have a taskid:" + taskId + " and a EventType:" + documentModel.EventType);
                    // Passing null headers means SendTicketEvent keeps the stored WorkflowGuid. An
                    // EventType containing "clean" resets the ticket that was just saved.
                    SendTicketEvent(null, _returnTicket.Id.Value, documentModel.EventType, tenantKey, taskId);
                }
                else
                {
                    //This is a normal save action
                    Logger.Warn("Normal save with EventType:" + documentModel.EventType);
                    SendTicketEvent(null, _returnTicket.Id.Value, documentModel.EventType, tenantKey);
                }

                return _returnTicket;
            }
            catch (Exception x)
            {
                Logger.Warn("SaveTicket service fatal error");
                Logger.Fatal(x.ToString(), x);
                throw;
            }
            finally
            {
                // Runs on both success and failure, so every call logs its end.
                Logger.Warn("SaveTicket end");
            }
        }

        public virtual string GetTicketExport(SharePointHeadersModel sharePointHeadersModel, long id)
        {
            var ticket = GetTicketById(sharePointHeadersModel, id);

            if (ticket == null)
                throw new EntityNotFoundException<Model.Domain.Ticket>(id);

            // The stored JSON is parsed into a dynamic object and handed to the export generator,
            // whose string is returned as is.
            dynamic entity = JObject.Parse(ticket.Json);

            return AditroExport.generate(entity);
        }

        public virtual Model.Domain.Ticket GetTicket(SharePointHeadersModel sharePointHeadersModel, long id)
        {
            var ticket = GetTicketById(sharePointHeadersModel, id);

            if (ticket == null)
                throw new EntityNotFoundException<Model.Domain.Ticket>(id);

            return ticket;
        }

        /// <summary>
        /// The term query is sent to the ticket manager along with the roles and testMode. The
        /// results are then filtered again locally so that only Draft tickets are returned.
        /// </summary>
        public virtual List<Model.Domain.Ticket> GetDrafts(SharePointHeadersModel sphModel, int testMode)
        {
            string query = "{ 'term': { 'Status': 'Draft' } }";
            string[] roles = queryRoles(sphModel.Username);
            var ticketList = QueryTickets(roles, query, testMode);
            return ticketList.Where(t => t.Status == TicketStatusEnum.Draft).ToList();
        }

        public virtual List<Model.Domain.Ticket> GetWaiting(SharePointHeadersModel sphModel, int testMode)
        {
            string query = "{ 'term': { 'Status': 'Draft' } }";
            string[] roles = queryRoles(sphModel.Username);
            // Tasks are asked for by roles alone, with a null first argument. Tasks that are
            // Approved or Completed are then dropped, and the ticket ids of the rest are
            // collected.
            var taskRes = StaticAkkaHelper.AskSync<QueryTaskResult>(ActorSystemRefs.TaskManager, new QueryTaskCmd(null, roles));
            List<Model.Domain.Task> tasks = taskRes.QueryResult.Where(t => t.Status != TaskStatusEnum.Approved).ToList();
            tasks = tasks.Where(t => t.Status != TaskStatusEnum.Completed).ToList();
            long[] ticketList = tasks.Select(t => t.TickeId).ToArray();
            var ticketList2 = QueryTickets(roles, query, testMode);
            // Keeps only tickets from the query whose Id appears among the open tasks' ticket ids.
            // For example, open tasks on tickets 5 and 9 with queried tickets 5 and 7 return only
            // ticket 5.
            return ticketList2.Where(t => ticketList.Contains(t.Id.Value)).ToList();
        }

        public virtual List<Model.Domain.Ticket> GetSubmitted(SharePointHeadersModel sphModel, int testMode)
        {
            string query = "{ 'term': { 'Status': 'SubmittedOrReview' } }";
            string[] roles = queryRoles(sphModel.Username);
            var ticketList = QueryTickets(roles, query, testMode);
            // The local filter keeps the Hidden, Review and Submitted statuses, whatever the term
            // query matched.
            return ticketList.Where(t => t.Status == TicketStatusEnum.Hidden || t.Status == TicketStatusEnum.Review || t.Status == TicketStatusEnum.Submitted).ToList();
        }

        public virtual List<Model.Domain.Ticket> GetReview(SharePointHeadersModel sphModel, int testMode)
        {
            string query = "{ 'term': { 'Status': 'Review' } }";
            string[] roles = queryRoles(sphModel.Username);
            var ticketList = QueryTickets(roles, query, testMode);
            // The ticket manager's result is returned as is, without a local status filter.
            return ticketList;
        }

        public virtual List<Model.Domain.Ticket> GetApprovals(SharePointHeadersModel sphModel, int testMode)
        {
            string query = "{ 'term': { 'Status': 'Review' } }";
            string[] roles = queryRoles(sphModel.Username);
            var ticketList = QueryTickets(roles, query, testMode);
            // Sends the same Review query as GetReview and returns the result unfiltered.
            return ticketList;
        }
    }
}
