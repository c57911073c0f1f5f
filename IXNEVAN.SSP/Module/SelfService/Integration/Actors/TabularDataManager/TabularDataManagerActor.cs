/*
 * Keeps tables of rows for each collection name inside an Akka actor, each row an id with a
 * property dictionary, and uses the file store as backing storage. A collection is loaded on first
 * use and then served from the store dictionary. Upserts replace rows that have the same id and
 * are saved only when AutoCommit is set. Commit saves the cached collection, clear saves an empty
 * one, delete removes one row and saves, and query replies with the rows' properties. Every save
 * serializes the whole collection.
 */
using Akka;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager;
using IXNEVAN.SSP.Module.SelfService.Model.Index;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.TabularDataManager
{
    public class TabularDataManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "TabularDataManagerActor";

        Dictionary<string, TabularDataCollection> store = null;
        private class TabularDataCollection
        {
            public TabularDataCollection()
            {
                Data = new List<TabularDataItem>();
            }
            public List<TabularDataItem> Data { get; set; }
            /// <summary>
            /// Every existing row whose id Equals the new row's id is removed before the new row is
            /// appended, so a replaced row moves to the end of Data. When rows exist, a null Id on
            /// the new row throws, because Equals is called on it.
            /// </summary>
            public void Add(TabularDataItem tdi)
            {
                var existingitems = Data.Where(d => tdi.Id.Equals(d.Id)).ToList();
                foreach (var existingitem in existingitems)
                {
                    Data.Remove(existingitem);
                }
                Data.Add(tdi);
            }
            public void clean()
            {
                // FromJson calls this method, so rows loaded from JSON without properties are
                // dropped before any command sees them.
                var emptyitems = Data.Where(d => d.Properties == null).ToList();
                foreach (var z in emptyitems)
                {
                    Data.Remove(z);
                }
            }
            /// <summary>
            /// Returns only the property dictionaries, in row order, without the ids.
            /// </summary>
            public List<Dictionary<string, object>> GetObjectData()
            {
                List<Dictionary<string, object>> ret = new List<Dictionary<string, object>>();
                foreach (var d in Data)
                {
                    ret.Add(d.Properties);
                }
                return ret;
            }

            public static TabularDataCollection FromJson(string json)
            {
                var index = JsonConvert.DeserializeObject<TabularDataCollection>(json);
                index.clean();
                return index;
            }
            public string ToJson()
            {
                var json = JsonConvert.SerializeObject(this);
                return json;
            }
        }

        public TabularDataManagerActor()
        {
            store = new Dictionary<string, TabularDataCollection>();
            Receive<CommitTabularDataCmd>(cmd => HandleCommitTabularDataCmd(cmd));
            Receive<ClearTabularDataCmd>(cmd => HandleClearTabularDataCmd(cmd));
            Receive<UpsertTabularDataCmd>(cmd => HandleUpsertTabularDataCmd(cmd));
            Receive<QueryTabularDataCmd>(cmd => HandleQueryIndexCmd(cmd));
            Receive<DeleteTabularDataCmd>(cmd => HandleDeleteIndexCmd(cmd));
        }

        private void scheduleSave()
        {

        }
        /// <summary>
        /// Writes under (0, "tabular", collection), the same arguments that
        /// LoadTabularDataCollection reads with. Tell does not wait for the file store.
        /// </summary>
        private void SaveTabularDataCollection(string collection, TabularDataCollection tdc)
        {
            var json = JsonConvert.SerializeObject(tdc);
            ActorSystemRefs.IndexFileStore.Tell(new SaveFileCmd(0, "tabular", collection, json));
        }


        /// <summary>
        /// Returns the cached collection or loads it once. A load result that is not OK yields an
        /// empty collection, and that empty collection is cached as well.
        /// </summary>
        private TabularDataCollection LoadTabularDataCollection(string collection)
        {
            if (store.ContainsKey(collection))
            {
                return store[collection];
            }
            else
            {
                TabularDataCollection tdc = null;
                var result = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.IndexFileStore, new LoadFileCmd(0, "tabular", collection, LoadFileCmd.FileType.Json));
                if (result.Status == LoadFileResult.StatusEnum.OK)
                {
                    tdc = TabularDataCollection.FromJson(result.Json);
                }
                else
                {
                    tdc = new TabularDataCollection();
                }
                store[collection] = tdc;
                return tdc;
            }
        }

        /// <summary>
        /// Writes the collection as it stands in memory. If the collection was not cached, it is
        /// loaded first, and a failed load means an empty collection is written.
        /// </summary>
        private void HandleCommitTabularDataCmd(CommitTabularDataCmd cmd)
        {
            try
            {
                var tdc = LoadTabularDataCollection(cmd.Collection);
                SaveTabularDataCollection(cmd.Collection, tdc);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in TabularDataManagerActor HandleCommitTabularDataCmd", ex);
            }
        }
        /// <summary>
        /// Drops the cached copy and writes an empty collection. The next command for this
        /// collection goes back through LoadTabularDataCollection.
        /// </summary>
        private void HandleClearTabularDataCmd(ClearTabularDataCmd cmd)
        {
            try
            {
                if (store.ContainsKey(cmd.Collection))
                {
                    store.Remove(cmd.Collection);

                }
                var tdc = new TabularDataCollection();
                SaveTabularDataCollection(cmd.Collection, tdc);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in TabularDataManagerActor HandleCommitTabularDataCmd", ex);
            }
        }

        /// <summary>
        /// Without AutoCommit the change lives only in the cache until a commit, a delete or
        /// another auto-committed upsert saves the collection.
        /// </summary>
        private void HandleUpsertTabularDataCmd(UpsertTabularDataCmd cmd)
        {
            try
            {
                var tdc = LoadTabularDataCollection(cmd.Collection);
                var tdi = new TabularDataItem(cmd.Id, cmd.Properties);
                tdc.Add(tdi);
                if (cmd.AutoCommit)
                    SaveTabularDataCollection(cmd.Collection, tdc);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in TabularDataManagerActor HandleUpsertIndexCmd2", ex);
            }
        }

        /// <summary>
        /// Removes only the first row whose id matches, comparing both ids as long?, and saves only
        /// when a row was removed.
        /// </summary>
        private void HandleDeleteIndexCmd(DeleteTabularDataCmd cmd)
        {
            try
            {
                var tdc = LoadTabularDataCollection(cmd.Collection);
                TabularDataItem tdi = null;
                foreach (var d in tdc.Data)
                {
                    if (d.Id as long? == cmd.Id as long?)
                    {
                        tdi = d;
                        break;
                    }
                }
                if (tdi != null)
                {
                    tdc.Data.Remove(tdi);
                    SaveTabularDataCollection(cmd.Collection, tdc);
                }
                if (store.ContainsKey(cmd.Collection))
                {
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in TabularDataManagerActor DeleteAllLogsCmd", ex);
            }
        }



        /// <summary>
        /// Always replies, with the rows' property dictionaries, or with null data and Error status
        /// when an exception occurs.
        /// </summary>
        private void HandleQueryIndexCmd(QueryTabularDataCmd cmd)
        {
            try
            {
                var tdc = LoadTabularDataCollection(cmd.Collection);
                var result = new QueryTabularDataResult(tdc.GetObjectData(), QueryTabularDataResult.StatusEnum.OK);
                Sender.Tell(result, Self);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in TabularDataManagerActor QueryLogCmd", ex);
                Sender.Tell(new QueryTabularDataResult(null, QueryTabularDataResult.StatusEnum.Error), Self);
            }
        }
    }
}
