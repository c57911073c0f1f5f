/*
 * Keeps an append-only list of log items per ticket id, cached in memory and persisted as one JSON
 * file through the log file store actor. Insert and query share LoadMailLogCollection, which
 * serves the cached collection or, on a miss, asks the store and caches what it gets. Insert gives
 * the new item the collection's next id and then saves the whole collection. Delete drops the
 * cache entry and tells the store to remove the file. Messages are handled one at a time, so id
 * assignment and the cache need no locking.
 */
using System;
using Akka.Actor;
using System.Collections.Generic;
using System.Linq;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Common.Logging;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.LogManager
{
    public class LogManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "LogManagerActor";
        private Dictionary<long, LogCollection> store = null;

        public LogManagerActor()
        {
            store = new Dictionary<long, LogCollection>();

            Receive<InsertLogCmd>(cmd => HandleInsertLogCmd(cmd));
            Receive<DeleteAllLogsCmd>(cmd => HandleDeleteAllLogsCmd(cmd));
            Receive<QueryLogCmd>(cmd => HandleQueryLogCmd(cmd));
        }

        private void SaveMailLogCollection(long ticketId, LogCollection mlc)
        {
            store[ticketId] = mlc;
            // Writes the ticket's whole collection, not just the new item. The store call is a
            // Tell, so write failures are not seen here.
            ActorSystemRefs.LogFileStore.Tell(new SaveFileCmd(ticketId, "ticket", "log", mlc.ToJson()));
        }

        private LogCollection LoadMailLogCollection(long ticketId)
        {
            if (store.ContainsKey(ticketId)) {
                return store[ticketId];
            }

            LogCollection mlc = null;

            // OK deserializes the file, running the id migration if needed. NotFound starts an
            // empty list. Anything else throws and leaves the cache untouched, so the next command
            // retries the load.
            LoadFileResult fr = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.LogFileStore, new LoadFileCmd(ticketId, "ticket", "log", LoadFileCmd.FileType.Json));
            
            if (fr.Status == LoadFileResult.StatusEnum.OK) {
                mlc = LogCollection.FromJson(fr.Json);
            } else if (fr.Status == LoadFileResult.StatusEnum.NotFound) {
                mlc = new LogCollection();
            } else {
                throw new Exception("Can not load the log of " + ticketId);
            }

            store[ticketId] = mlc;
            return mlc;
        }

        private void HandleInsertLogCmd(InsertLogCmd cmd)
        {
            try {
                LogCollection mlc = LoadMailLogCollection(cmd.TicketId);
                // A brand-new collection has NextId 0, so the first item of a new ticket gets Id 0
                // and NextId becomes 1. A migrated file with 3 items continues at Id 4.
                cmd.LogItem.Id = mlc.NextId;
                mlc.NextId++;

                mlc.Data.Add(cmd.LogItem);
                SaveMailLogCollection(cmd.TicketId, mlc);
            } catch (Exception ex) {

                Logger.Error(Self.Path.Name + ": Unhandled exception in LogManagerActor InsertLogCmd", ex);
            }
        }

        private void HandleQueryLogCmd(QueryLogCmd cmd)
        {
            try {
                LogCollection mlc = LoadMailLogCollection(cmd.TicketId);

                // ToList copies the cached list, so the reply does not hand out the list the actor
                // keeps appending to.
                List<LogItem> data = mlc.Data.ToList();

                // With LogId set, only the matching item is returned. An unknown id gives an empty
                // list with status OK, not NotFound.
                if (cmd.LogId.HasValue) {
                    data = data.Where(d => d.Id == cmd.LogId.Value).ToList();
                }

                QueryLogResult result = new QueryLogResult(data, QueryLogResult.StatusEnum.OK);
                Sender.Tell(result, Self);
                
            } catch (Exception ex) {

                Logger.Error(Self.Path.Name + ": Unhandled exception in LogManagerActor QueryLogCmd", ex);
                Sender.Tell(new QueryLogResult(null, QueryLogResult.StatusEnum.Error), Self);
                
            }
        }

        /// <summary>
        /// Sends no reply. Deleting a ticket that was never loaded still asks the store to delete
        /// its file.
        /// </summary>
        private void HandleDeleteAllLogsCmd(DeleteAllLogsCmd cmd)
        {
            try {
                if (store.ContainsKey(cmd.TicketId)) {
                    store.Remove(cmd.TicketId);
                }
                ActorSystemRefs.LogFileStore.Tell(new DeleteFileCmd(cmd.TicketId, "ticket", "log"));
            } catch (Exception ex) {

                Logger.Error(Self.Path.Name + ": Unhandled exception in LogManagerActor DeleteAllLogsCmd", ex);
            }
        }

        private class LogCollection
        {
            public LogCollection()
            {
                this.Data = new List<LogItem>();
            }
            public List<LogItem> Data { set; get; }
            public int NextId { set; get; }

            public static LogCollection FromJson(string json)
            {
                LogCollection mlc = Newtonsoft.Json.JsonConvert.DeserializeObject<LogCollection>(json);
                if (mlc.NextId == 0) {
                    // add logid to existing logs
                    mlc.migrateLogId();
                }
                return mlc;
            }

            public string ToJson()
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(this);
                return json;
            }

            /// <summary>
            /// Numbers items 1..n in list order and leaves NextId at n+1. For example, two items
            /// get Ids 1 and 2 and NextId becomes 3, while an empty list ends with NextId 1.
            /// </summary>
            private void migrateLogId()
            {
                this.NextId = 1;
                foreach(LogItem l in Data) {
                    l.Id = this.NextId;
                    this.NextId++;
                }
            }
        }
    }
}
