/*
 * An Akka actor that owns tickets, keeping them in an in-memory dictionary by id and loading them
 * on a cache miss from the ticket file-store actor as two files: the ticket fields and its raw
 * JSON data. Every change goes through StoreTicket, which sends fire-and-forget messages to the
 * file store, index, log, key-value and, for "demandes" tickets, tabular-data actors. New ids come
 * from a counter that starts from the FirstId app setting and is then replaced in PreStart by the
 * value persisted in the key-value manager. Akka hands this actor one message at a time, so the
 * dictionary and counter need no locking.
 */
using Akka.Actor;
using AkkaHelper;
using AutoMapper;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Mail;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.KeyValueManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.TicketManager
{
    public class TicketManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "TicketManagerActor";
        public const string TICKET_TERM_NAME = "ticket";
        public const string TICKET_DATA_NAME = "TicketData";
        public const string CONST_COLNAME = "ticket";

        private readonly IActorFactoryService _actorFactoryService;

        private IActorRef _smtpSendMailActor;

        /// <summary>
        /// Ticket cache by id, filled by GetTicket on a miss and by insert and update; only delete
        /// removes entries.
        /// </summary>
        private Dictionary<long, Ticket> store;

        /// <summary>
        /// Copies a Ticket while leaving Json unset, so the "ticket" file holds the fields and the
        /// JSON data is saved on its own as "ticketData".
        /// </summary>
        IMapper mapper = null;

        /// <summary>
        /// Replaced first by the FirstId setting and then by the persisted value in PreStart.
        /// </summary>
        long LastId = 600;

        /// <summary>
        /// Key under which the id counter is saved in the key-value manager.
        /// </summary>
        string actorKey = "ticketManager";

        public TicketManagerActor(IActorFactoryService actorFactoryService)
        {
            _actorFactoryService = actorFactoryService;

            Logger.Warn("TicketManagerActor constructor");

            try
            {

                this.store = new Dictionary<long, Ticket>();
                // Parsed before any handler is registered, so a missing or non-numeric FirstId
                // throws into the catch below and the later registrations and mapper setup are not
                // reached.
                LastId = long.Parse(ConfigurationManager.AppSettings["FirstId"]);

                Receive<LoadTicketCmd>(cmd => HandleLoadTicketCmd(cmd));

                Receive<InsertTicketCmd>(cmd => HandleInsertTicketCmd(cmd));

                Receive<UpdateTicketCmd>(cmd => HandleUpdateTicketCmd(cmd));

                Receive<QueryTicketCmd>(cmd => HandleQueryTicketCmd(cmd));

                Receive<DeleteTicketCmd>(cmd => HandleDeleteTicketCmd(cmd));

                Receive<OpenTicketCmd>(cmd => HandleOpenTicketCmd(cmd));

                Receive<UpdateTaskIdArray>(cmd => HandleUpdateTaskIdArray(cmd));

                Receive<UpsertTaskIdArray>(cmd => HandleUpsertTaskIdArray(cmd));

                Receive<SetCreatedAndUpdated>(cmd => HandleSetCreatedAndUpdated(cmd));

                var config = new MapperConfiguration(cfg => {
                    cfg.CreateMap<Ticket, Ticket>()
                    .ForMember(x => x.Json, opt => opt.Ignore());
                });

                mapper = new Mapper(config);

            }
            catch (Exception ex)
            {
                IXNEVAN.SSP.Common.Logging.Logger.Error(Self.Path.Name + ": Unhandled exception in TicketManagerActor constructor", ex);
            }

            Logger.Warn("TicketManagerActor constructor end");
        }


        #region Handle commands

        /// <summary>
        /// Replies OK with the cached or file-loaded ticket, NotFound when GetTicket returns null,
        /// or Error when an exception is caught.
        /// </summary>
        void HandleLoadTicketCmd(LoadTicketCmd cmd)
        {
            Logger.Warn("HandleLoadTicketCmd start");
            try
            {

                Ticket item = GetTicket(cmd.TicketId);
                if (item != null)
                {
                    LoadTicketResult result = new LoadTicketResult(item, LoadTicketResult.StatusEnum.OK);


                    Sender.Tell(result, Self);
                }
                else
                {
                    Sender.Tell(new LoadTicketResult(null, LoadTicketResult.StatusEnum.NotFound), Self);
                }

            }
            catch (Exception ex)
            {
                IXNEVAN.SSP.Common.Logging.Logger.Error(Self.Path.Name + ": Unhandled exception in TicketManagerActor LoadTicketCmd", ex);

                Sender.Tell(new LoadTicketResult(null, LoadTicketResult.StatusEnum.Error), Self);
            }
            Logger.Warn("HandleLoadTicketCmd end");
        }

        /// <summary>
        /// Builds the property bag sent to the index: title, status, test mode, document name and
        /// dynamic buttons.
        /// </summary>
        private object getProperties(Ticket ticket)
        {
            dynamic properties = new System.Dynamic.ExpandoObject();
            properties.Title = ticket.Title;
            properties.Status = ticket.Status;
            properties.testMode = ticket.testMode;
            properties.DocumentName = ticket.DocumentName;
            properties.DynamicButtons = ticket.DynamicButtons;

            return properties;
        }

        /// <summary>
        /// Messages go out in order: ticket file, data file, index, log, counter, then tabular
        /// data. Tell does not wait, so callers reply before any of these writes finish.
        /// JObject.Parse throws when Json is not a JSON object, and the caller's catch handles
        /// that.
        /// </summary>
        private void StoreTicket(Ticket ticket)
        {

            //Kolla dataskicket status
            if (ticket.DocumentType == "demandes")
            {
                // For "demandes" tickets the status change is checked case-insensitively. With
                // statusStr "Fait" and previousStatusStr "En cours", the lowercased values differ
                // and the new one is "fait", so today's date is written as dateOfAnswer. If either
                // key is missing, nothing is stamped.
                JObject jObj = JObject.Parse(ticket.Json);
                JToken testTkn = jObj.GetValue("statusStr");
                JToken old = jObj.GetValue("previousStatusStr");

                if (testTkn != null && old != null)
                {
                    string newOne = testTkn.ToString().ToLower();
                    string oldOne = old.ToString().ToLower();

                    if (newOne != oldOne)
                    {
                        if (newOne == "fait")
                        {
                            jObj["dateOfAnswer"] = DateTime.Today.ToString("yyyy-MM-dd");
                            ticket.Json = jObj.ToString(Newtonsoft.Json.Formatting.None);
                        }
                    }
                }
            }

            // The mapped copy leaves out Json. Id.Value throws if the ticket has no id, and every
            // caller sets or checks the id first.
            string ticketJson = JsonConvert.SerializeObject(mapper.Map<Ticket>(ticket));

            ActorSystemRefs.TicketFileStore.Tell(new SaveFileCmd(ticket.Id.Value, CONST_COLNAME, CONST_COLNAME, ticketJson));
            ActorSystemRefs.TicketFileStore.Tell(new SaveFileCmd(ticket.Id.Value, CONST_COLNAME, "ticketData", ticket.Json));

            // The index entry is written again on every store, so it follows the latest title and
            // status.
            ActorSystemRefs.IndexManager.Tell(new UpsertIndexCmd(CONST_COLNAME, new IndexItem(ticket.Id.Value, getProperties(ticket))));

            ActorSystemRefs.LogManager.Tell(new InsertLogCmd(ticket.Id.Value, new LogItem("info", null, new { Message = "Ticket created or updated" })));

            //LastId
            ActorSystemRefs.KeyValueManager.Tell(new UpsertKeyValueCmd(actorKey, new { LastId = LastId }));

            //demandes
            if (ticket.DocumentType == "demandes")
            {
                JObject jObj = JObject.Parse(ticket.Json);
                // Json is parsed again here because it may have been rewritten above with
                // dateOfAnswer. Every top-level key becomes a column value for this ticket id.
                ActorSystemRefs.TabularDataManager.Tell(new UpsertTabularDataCmd("demandes", ticket.Id.Value, jObj.ToObject<Dictionary<string, object>>(), true));
            }

        }


        /// <summary>
        /// Treats a null reply, for example an ask that returned nothing, the same as a failed
        /// load.
        /// </summary>
        bool resultOK(LoadFileResult r1)
        {
            return r1 != null && r1.Status == LoadFileResult.StatusEnum.OK;
        }

        bool resultOK(LoadFileResult r1, LoadFileResult r2)
        {
            return resultOK(r1) && resultOK(r2);
        }


        /// <summary>
        /// A cache miss makes two blocking asks to the file store, so the actor waits on both. Both
        /// must succeed. Fields come from the first file and Json from the second. A failed load is
        /// not cached and is retried on the next call, and in that case null is returned.
        /// </summary>
        Ticket GetTicket(long id)
        {
            Ticket item = null;

            if (!store.ContainsKey(id))
            {
                LoadFileResult result1 = StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.TicketFileStore, new LoadFileCmd(id, CONST_COLNAME, CONST_COLNAME, LoadFileCmd.FileType.Json));
                LoadFileResult result2 = StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.TicketFileStore, new LoadFileCmd(id, CONST_COLNAME, "ticketData", LoadFileCmd.FileType.Json));

                if (resultOK(result1, result2))
                {
                    item = JsonConvert.DeserializeObject<Ticket>(result1.Json);

                    item.Json = result2.Json;

                    store.Add(id, item);
                }

            }

            if (store.ContainsKey(id))
            {
                item = store[id];
            }


            return item;
        }




        /// <summary>
        /// A ticket without an id takes the next counter value: with LastId 600 it becomes 601, and
        /// StoreTicket persists the new counter. A caller-supplied id leaves the counter as it is
        /// and replaces any cached ticket with that id. On an exception the reply carries id 0 and
        /// Error.
        /// </summary>
        void HandleInsertTicketCmd(InsertTicketCmd cmd)
        {
            Logger.Warn("HandleInsertTicketCmd start");
            try
            {


                if (!cmd.Ticket.Id.HasValue)
                {
                    LastId++;
                    cmd.Ticket.Id = LastId;
                }

                store[cmd.Ticket.Id.Value] = cmd.Ticket;

                StoreTicket(cmd.Ticket);

                InsertTicketResult result = new InsertTicketResult(cmd.Ticket.Id.Value, InsertTicketResult.StatusEnum.OK);
                Sender.Tell(result, Self);

            }
            catch (Exception ex)
            {
                IXNEVAN.SSP.Common.Logging.Logger.Error(Self.Path.Name + ": Unhandled exception in TicketManagerActor InsertTicketCmd", ex);

                Sender.Tell(new InsertTicketResult(0, InsertTicketResult.StatusEnum.Error), Self);
            }

            Logger.Warn("HandleInsertTicketCmd end");
        }


        /// <summary>
        /// Appends one task id to the ticket's array, treating a null array as empty. Duplicates
        /// are kept: [3, 5] plus 5 gives [3, 5, 5]. A missing ticket is ignored, and the sender
        /// gets no reply in any case.
        /// </summary>
        void HandleUpsertTaskIdArray(UpsertTaskIdArray cmd)
        {
            Logger.Warn("HandleUpsertTaskIdArray start");
            try
            {

                Ticket item = GetTicket(cmd.Id);

                if (item != null)
                {
                    List<long> temp = new List<long>();
                    if (item.TaskIdArray != null)
                    {
                        temp.AddRange(item.TaskIdArray);
                    }

                    // Important!
                    temp.Add(cmd.TaskId);

                    item.TaskIdArray = temp.ToArray();
                    StoreTicket(item);
                }
            }
            catch (Exception ex)
            {
                IXNEVAN.SSP.Common.Logging.Logger.Error(Self.Path.Name + ": Unhandled exception in TicketManagerActor HandleUpsertTaskIdArray", ex);

            }
            Logger.Warn("HandleUpsertTaskIdArray end");
        }

        /// <summary>
        /// Replaces the whole task-id array with the given list. A null list throws, and the
        /// exception is only logged. The sender gets no reply.
        /// </summary>
        void HandleUpdateTaskIdArray(UpdateTaskIdArray cmd)
        {
            Logger.Warn("HandleUpdateTaskIdArray start");
            try
            {

                Ticket item = GetTicket(cmd.Id);

                if (item != null)
                {
                    item.TaskIdArray = cmd.TaskIdList.ToArray();
                    StoreTicket(item);
                }
            }
            catch (Exception ex)
            {
                IXNEVAN.SSP.Common.Logging.Logger.Error(Self.Path.Name + ": Unhandled exception in TicketManagerActor HandleUpdateTaskIdArray", ex);
            }
            Logger.Warn("HandleUpdateTaskIdArray end");
        }

        /// <summary>
        /// Moves an existing ticket back to Draft and stores it. An unknown id is ignored silently,
        /// and the sender gets no reply.
        /// </summary>
        void HandleOpenTicketCmd(OpenTicketCmd cmd)
        {
            Logger.Warn("HandleOpenTicketCmd start");
            try
            {


                Ticket item = GetTicket(cmd.Id);

                if (item != null)
                {
                    item.Status = TicketStatusEnum.Draft;
                    store[cmd.Id] = item;
                    StoreTicket(item);
                }


            }
            catch (Exception ex)
            {
                IXNEVAN.SSP.Common.Logging.Logger.Error(Self.Path.Name + ": Unhandled exception in TicketManagerActor UpdateTicketCmd", ex);

            }
            Logger.Warn("HandleOpenTicketCmd end");
        }

        /// <summary>
        /// Only an id that already resolves to a ticket is updated, and the incoming object
        /// replaces the cached one entirely rather than being merged into it. Tickets without an id
        /// and unknown ids are ignored without a reply.
        /// </summary>
        void HandleUpdateTicketCmd(UpdateTicketCmd cmd)
        {
            Logger.Warn("UpdateTicketCmd start");
            try
            {

                if (cmd.Ticket.Id.HasValue)
                {
                    Ticket item = GetTicket(cmd.Ticket.Id.Value);

                    if (item != null)
                    {
                        store[cmd.Ticket.Id.Value] = cmd.Ticket;
                        StoreTicket(cmd.Ticket);
                    }

                }

            }
            catch (Exception ex)
            {
                IXNEVAN.SSP.Common.Logging.Logger.Error(Self.Path.Name + ": Unhandled exception in TicketManagerActor UpdateTicketCmd", ex);

            }
            Logger.Warn("UpdateTicketCmd end");
        }


        /// <summary>
        /// Drops the cache entry and asks the file store to archive the ticket's collection, then
        /// replies OK without waiting. Index, log and tabular-data entries are not touched here. An
        /// id that was never cached is still sent for archiving.
        /// </summary>
        void HandleDeleteTicketCmd(DeleteTicketCmd cmd)
        {
            Logger.Warn("HandleDeleteTicketCmd start");
            try
            {

                if (store.ContainsKey(cmd.Id))
                {
                    store.Remove(cmd.Id);
                }

                ActorSystemRefs.TicketFileStore.Tell(new ArchiveCollectionCmd(cmd.Id, CONST_COLNAME));
                Sender.Tell(new DeleteTicketResult(DeleteTicketResult.StatusEnum.OK), Self);

            }
            catch (Exception ex)
            {
                IXNEVAN.SSP.Common.Logging.Logger.Error(Self.Path.Name + ": Unhandled exception in TicketManagerActor UpdateTicketCmd", ex);

                Sender.Tell(new DeleteTicketResult(DeleteTicketResult.StatusEnum.Error), Self);
            }

            Logger.Warn("HandleDeleteTicketCmd end");
        }

        /// <summary>
        /// Sets Manager and ManagerStr from the ticket's JSON, preferring manager.UserKey over
        /// senderKey. This handler has no try/catch, so an exception escapes to the actor's
        /// supervisor, and it sends no reply.
        /// </summary>
        void HandleSetCreatedAndUpdated(SetCreatedAndUpdated cmd)
        {
            Logger.Warn("HandleSetCreatedAndUpdated start");

            string domain = ConfigurationManager.AppSettings["Domain"]; ;
            bool OK = false;
            Ticket item = GetTicket(cmd.Id);

            if (item != null)
            {

                // Dynamic access returns null for a missing property, so a JSON object without
                // manager or senderKey goes past both branches and nothing is stored.
                dynamic json = JObject.Parse(item.Json);

                //Ta reda på ärendets ägare
                if (json.manager != null && json.manager.UserKey != null)
                {
                    // OK is set before the directory lookup, so when the user is not found the
                    // ticket is still stored without a new manager.
                    OK = true;
                    string userKey = ActiveDirectoryHelper.RemoveUsernamePrefix(json.manager.UserKey.ToString());
                    ActiveDirectoryUser user;

                    user = ActiveDirectoryHelper.GetUser(domain, userKey);

                    if (user != null)
                    {
                        item.Manager = user.SamAccountName.ToString();
                        item.ManagerStr = ActiveDirectoryHelper.getNiceName(domain, user.SamAccountName.ToString());
                    }
                }
                else if (json.senderKey != null && !string.IsNullOrEmpty(json.senderKey.ToString()))
                {
                    OK = true;

                    item.Manager = json.senderKey.ToString();
                    item.ManagerStr = ActiveDirectoryHelper.getNiceName(domain, json.senderKey.ToString());

                }


                if (OK) StoreTicket(item);
            }

            Logger.Warn("HandleSetCreatedAndUpdated end");
        }


        /// <summary>
        /// Asks the permissions manager which ticket ids the caller's roles may see, then loads
        /// each id, which can mean two blocking file-store asks per uncached id. Only the first
        /// tuple item, the ticket id, is used. Ids that do not load and tickets whose testMode
        /// differs from the request are left out. A failed permission query gets an Error reply
        /// with a null list.
        /// </summary>
        void HandleQueryTicketCmd(QueryTicketCmd cmd)
        {
            Logger.Warn("HandleQueryTicketCmd start");

            try
            {
                List<Ticket> Items = new List<Ticket>();

                QueryPermissionsForUserResult result1 = StaticAkkaHelper.AskSync<QueryPermissionsForUserResult>(ActorSystemRefs.PermissionsManager, new QueryPermissionsForUserCmd(TICKET_TERM_NAME, cmd.Roles));

                if ( result1 != null && result1.Status == QueryPermissionsForUserResult.StatusEnum.OK)
                {
                    List<Tuple<long, int>> permList = result1.QueryResult;

                    foreach (Tuple<long, int> item in permList)
                    {
                        Ticket ticket = GetTicket(item.Item1);
                        if (ticket != null && ticket.testMode == cmd.TestMode)
                        {
                            Items.Add(ticket);
                        }

                    }


                    Sender.Tell(new QueryTicketResult(Items, QueryTicketResult.StatusEnum.OK), Self);
                }
                else
                {
                    Sender.Tell(new QueryTicketResult(null, QueryTicketResult.StatusEnum.Error), Self);
                }
            }
            catch (Exception ex)
            {
                IXNEVAN.SSP.Common.Logging.Logger.Error(Self.Path.Name + ": Unhandled exception in TicketManagerActor LoadTicketCmd", ex);

                Sender.Tell(new QueryTicketResult(null, QueryTicketResult.StatusEnum.Error), Self);
            }

            Logger.Warn("HandleQueryTicketCmd end");
        }

        #endregion






        /// <summary>
        /// Runs after the constructor. The child mail actor is named after this actor's path name,
        /// so two ticket-manager instances get distinct child names.
        /// </summary>
        protected override void PreStart()
        {

            _smtpSendMailActor = _actorFactoryService.CreateActor<SmtpSendMailActor>(Context, Self.Path.Name + "_SmtpSendMailActor");

            // A stored counter takes precedence over FirstId. When the query fails or returns
            // nothing, the current value is written so that later starts find it. This is a
            // blocking ask, so startup waits for the key-value manager.
            QueryKeyValueResult result = StaticAkkaHelper.AskSync<QueryKeyValueResult>(ActorSystemRefs.KeyValueManager, new QueryKeyValueCmd(actorKey));
            if (result != null && result.Status == QueryKeyValueResult.StatusEnum.OK)
            {
                LastId = result.QueryResult.Properties.LastId;
            }
            else
            {
                ActorSystemRefs.KeyValueManager.Tell(new UpsertKeyValueCmd(actorKey, new { LastId = LastId }));
            }
        }


    }

}
