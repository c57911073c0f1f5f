/*
 * Keeps a search index for each collection inside an Akka actor and answers lookups against it. An
 * upsert gets the collection's EntityIndexEngine (from the cache, else from the file store, else a
 * new empty one), adds the item's values and sends the whole engine back to the file store as
 * JSON. A query is a list of AND-groups. The parts of each group are resolved to key sets and
 * intersected, then the groups' results are joined and deduplicated before the reply goes to the
 * sender.
 */
using Akka;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager;
using IXNEVAN.SSP.Module.SelfService.Model.Index;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.IndexManager
{
    public class IndexManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "IndexManagerActor";

        /// <summary>
        /// Loaded engines, keyed by collection name. GetIndexEngine fills this lazily and nothing
        /// in this actor removes entries, so once a collection is touched its engine stays in
        /// memory for the actor's lifetime.
        /// </summary>
        Dictionary<string, EntityIndexEngine<global::IXNEVAN.SSP.Module.SelfService.Model.Index.Entity>> indexCollections = null;
        Dictionary<string, IndexCollection> store = null;

        private class IndexCollection
        {
            public IndexCollection()
            {
                Data = new List<IndexItem>();
            }
            public List<IndexItem> Data { get; set; }
            public static IndexCollection FromJson(string json)
            {
                var index = JsonConvert.DeserializeObject<IndexCollection>(json);
                return index;
            }
            public string ToJson()
            {
                var json = JsonConvert.SerializeObject(this);
                return json;
            }
        }



        public IndexManagerActor()
        {
            indexCollections = new Dictionary<string, EntityIndexEngine<global::IXNEVAN.SSP.Module.SelfService.Model.Index.Entity>>();
            store = new Dictionary<string, IndexCollection>();
            // Each command type goes to its own handler. Akka runs one message at a time, so the
            // handlers read and change the dictionaries without locks.
            Receive<UpsertIndexCmd>(cmd => HandleUpsertIndexCmd(cmd));
            Receive<QueryIndexCmd>(cmd => HandleQueryIndexCmd(cmd));
            Receive<DeleteIndexCmd>(cmd => HandleDeleteIndexCmd(cmd));
        }



        private void SaveIndexCollection(string collection, IndexCollection mlc)
        {
            store[collection] = mlc;
            ActorSystemRefs.IndexFileStore.Tell(new SaveFileCmd(0, "index", collection, mlc.ToJson()));
        }

        /// <summary>
        /// Returns the engine for a collection, asking the file store only on first use. Later
        /// calls, including the repeated call for each query part, are answered from the
        /// dictionary.
        /// </summary>
        private EntityIndexEngine<global::IXNEVAN.SSP.Module.SelfService.Model.Index.Entity> GetIndexEngine(string collection)
        {
            if (!indexCollections.ContainsKey(collection))
            {
                EntityIndexEngine<global::IXNEVAN.SSP.Module.SelfService.Model.Index.Entity> eie = null;
                // Loads with the same (collection, "index", "data") arguments that SaveIndexEngine
                // writes with, so a previously saved engine is what comes back.
                var result = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.IndexFileStore, new LoadFileCmd(collection, "index", "data", LoadFileCmd.FileType.Json));
                if (result.Status == LoadFileResult.StatusEnum.OK)
                {
                    eie = JsonConvert.DeserializeObject<EntityIndexEngine<global::IXNEVAN.SSP.Module.SelfService.Model.Index.Entity>>(result.Json);
                }
                else
                {
                    // Any status other than OK, such as no file saved yet, starts an empty engine
                    // so the first upsert to a new collection works. The engine is cached either
                    // way, so the file store is not asked again.
                    eie = new EntityIndexEngine<global::IXNEVAN.SSP.Module.SelfService.Model.Index.Entity>();
                }
                indexCollections.Add(collection, eie);
            }
            return indexCollections[collection];
        }

        /// <summary>
        /// Serializes the whole engine on every call, so the cost of a save grows with the index.
        /// Tell does not wait, and nothing here checks the outcome of the write.
        /// </summary>
        private void SaveIndexEngine(string collection, EntityIndexEngine<global::IXNEVAN.SSP.Module.SelfService.Model.Index.Entity> eie)
        {
            string json = JsonConvert.SerializeObject(eie);
            ActorSystemRefs.IndexFileStore.Tell(new SaveFileCmd(collection, "index", "data", json));
        }


        private IndexCollection LoadIndexCollection(string collection)
        {
            if (store.ContainsKey(collection))
            {
                return store[collection];
            }
            else
            {
                IndexCollection mlc = null;
                var result = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.IndexFileStore, new LoadFileCmd(0, "index", collection, LoadFileCmd.FileType.Json));
                if (result.Status == LoadFileResult.StatusEnum.OK)
                {
                    mlc = IndexCollection.FromJson(result.Json);
                }
                else
                {
                    mlc = new IndexCollection();
                }
                store[collection] = mlc;
                return mlc;
            }
        }

        private void HandleUpsertIndexCmdOld(UpsertIndexCmd cmd)
        {
            try
            {
                var mlc = LoadIndexCollection(cmd.Collection);
                mlc.Data.Add(cmd.Item);
                SaveIndexCollection(cmd.Collection, mlc);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in IndexManagerActor HandleUpsertIndexCmd", ex);
            }
        }

        /// <summary>
        /// Adds the item's values to the cached engine and then persists the engine. No reply goes
        /// to the sender. On an exception it only logs, and any values already added stay in the
        /// cached engine even if the save never happened.
        /// </summary>
        private void HandleUpsertIndexCmd(UpsertIndexCmd cmd)
        {
            try
            {
                var eie = GetIndexEngine(cmd.Collection);
                eie.AddValues(cmd.Item);

                SaveIndexEngine(cmd.Collection, eie);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in IndexManagerActor HandleUpsertIndexCmd2", ex);
            }
        }

        private void HandleDeleteIndexCmd(DeleteIndexCmd cmd)
        {
            try
            {
                if (store.ContainsKey(cmd.Collection))
                {
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in IndexManagerActor DeleteAllLogsCmd", ex);
            }
        }



        /// <summary>
        /// Always replies: an OK result with the matching ids, or null ids with Error status when
        /// the search throws, so an asking caller is not left waiting.
        /// </summary>
        private void HandleQueryIndexCmd(QueryIndexCmd cmd)
        {
            try
            {
                var ids = SearchIndexQuery(cmd);
                var result = new QueryIndexResult(ids, QueryIndexResult.StatusEnum.OK);
                Sender.Tell(result, Self);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in IndexManagerActor QueryLogCmd", ex);
                Sender.Tell(new QueryIndexResult(null, QueryIndexResult.StatusEnum.Error), Self);
            }
        }

        /// <summary>
        /// Example: one group gives {1,2,3} ∩ {2,3,4} = {2,3} and another gives {3,5}. The ids list
        /// becomes [2,3,3,5] and Distinct returns [2,3,5]. A query with no groups returns an empty
        /// list.
        /// </summary>
        private List<object> SearchIndexQuery(QueryIndexCmd cmd)
        {
            List<object> ids = new List<object>();

            if (cmd.Query.Queries.Any())
            {
                foreach (var andqueryparts in cmd.Query.Queries)
                {
                    var results = SearchValueQueryParts(cmd.Collection, andqueryparts);
                    if (results != null)
                    {
                        ids.AddRange(results);
                    }
                }
            }

            return ids.Distinct().ToList();
        }

        /// <summary>
        /// A key is kept only if it satisfies every part of the group, because the per-part key
        /// lists are intersected at the end.
        /// </summary>
        private HashSet<object> SearchValueQueryParts(string collection, List<QueryValuePart> queryparts)
        {
            List<List<object>> results = new List<List<object>>();

            foreach (var qp in queryparts)
            {
                List<object> result = new List<object>();

                var eie = GetIndexEngine(collection);
                var index = eie.GetIndex(qp.IndexProperty);
                // Equal uses the index's direct lookup by value. Every other operation scans all
                // value-to-keys pairs and keeps the keys whose value passes
                // EntityIndexValueComparer.Compare against the query value.
                if (qp.Operation == EvaluationOperation.Equal)
                {
                    var x = index.GetKeys(qp.Value);
                    if (x != null)
                    {
                        result.AddRange(x);
                    }
                }
                else
                {
                    var datadict = index.GetValuesToKeys();

                    foreach (var item in datadict)
                    {
                        if (EntityIndexValueComparer.Compare(item.Key, qp.Value, qp.Operation))
                        {
                            result.AddRange(item.Value);
                        }
                    }
                }
                // An empty result is still added, so one part with no matches empties the whole
                // group.
                results.Add(result);
            }

            return IntersectCollections(results);
        }


        /// <summary>
        /// Starts from the first list and intersects the rest in order, and duplicates collapse in
        /// the HashSet. Example: [[1,1,2],[2,3]] gives {1,2}, then {2}. A group with no parts gives
        /// an empty set rather than every key.
        /// </summary>
        private HashSet<object> IntersectCollections(List<List<object>> results)
        {
            if (results.Any())
            {
                HashSet<object> result = new HashSet<object>(results.First());
                if (results.Count > 1)
                {
                    foreach (var r in results.Skip(1))
                    {
                        result.IntersectWith(r);
                    }
                }
                return result;
            }
            else
            {
                return new HashSet<object>();
            }
        }
    }
}
