/*
 * Keeps one value per string key in memory and persists each one as JSON through the key-value
 * file store actor. Both command handlers go through LoadKeyValueCollection, which returns the
 * cached wrapper or, on a cache miss, asks the file store for the file and caches the result. An
 * upsert then replaces the value, and SaveKeyValueCollection updates the cache before telling the
 * store to write. An actor handles one message at a time, so the dictionary needs no locking.
 */
using System;
using Akka.Actor;
using System.Collections.Generic;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.KeyValueManager;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Common.Logging;


namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.KeyValueManager
{
    public class KeyValueManagerActor: ReceiveActor
    {

        public const string CONST_NAME = "KeyValueManagerActor";
        /// <summary>
        /// Cache of loaded wrappers by key. Entries are added on every successful load or save and
        /// never removed, so after one successful load a key is served from memory.
        /// </summary>
        private Dictionary<string, KeyValueCollection> store = null;

        public KeyValueManagerActor()
        {
            store = new Dictionary<string, KeyValueCollection>();

            Receive<UpsertKeyValueCmd>(cmd => HandleUpsertKeyValueCmd(cmd));
            Receive<QueryKeyValueCmd>(cmd => HandleQueryKeyValueCmd(cmd));
        }

        private void SaveKeyValueCollection(string key, KeyValueCollection mlc)
        {
            // The cache is updated before the fire-and-forget write, so a query right after an
            // upsert sees the new value even if the file store has not written it yet.
            store[key] = mlc;
            ActorSystemRefs.KeyValueFileStore.Tell(new SaveFileCmd(0, "keyvalue", key, mlc.ToJson()));
        }

        private KeyValueCollection LoadKeyValueCollection(string key)
        {
            if (store.ContainsKey(key)) {
                return store[key];
            }

            KeyValueCollection mlc = null;

            // On a miss the file is fetched with category "keyvalue" and the key as its name. OK
            // is deserialized and NotFound gives an empty wrapper whose Data is null. Any other
            // status throws without caching, so the next command for that key tries the file store
            // again.
            LoadFileResult fr = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.KeyValueFileStore, new LoadFileCmd(0, "keyvalue", key, LoadFileCmd.FileType.Json));
            
            if (fr.Status == LoadFileResult.StatusEnum.OK) {
                mlc = KeyValueCollection.FromJson(fr.Json);
            } else if (fr.Status == LoadFileResult.StatusEnum.NotFound) {
                mlc = new KeyValueCollection();
            } else {
                throw new Exception("Can not load the key " + key);
            }

            store[key] = mlc;
            return mlc;
        }

        /// <summary>
        /// Sends no reply to the sender; failures are only logged.
        /// </summary>
        private void HandleUpsertKeyValueCmd(UpsertKeyValueCmd cmd)
        {
            try {
                KeyValueCollection mlc = LoadKeyValueCollection(cmd.Key);

                mlc.Data = cmd.Item;

                SaveKeyValueCollection(cmd.Key, mlc);
            } catch (Exception ex) {

                Logger.Error(Self.Path.Name + ": Unhandled exception in KeyValueManagerActor HandleUpsertKeyValueCmd", ex);
            }
        }

        private void HandleQueryKeyValueCmd(QueryKeyValueCmd cmd)
        {
            try {
                KeyValueCollection mlc = LoadKeyValueCollection(cmd.Key);

                // A key that was never stored loads as an empty wrapper, so Data is null and the
                // reply is NotFound rather than Error.
                if (mlc != null && mlc.Data != null) {
                    QueryKeyValueResult result = new QueryKeyValueResult(mlc.Data, QueryKeyValueResult.StatusEnum.OK);
                    Sender.Tell(result, Self);
                } else {
                    QueryKeyValueResult result = new QueryKeyValueResult(null, QueryKeyValueResult.StatusEnum.NotFound);
                    Sender.Tell(result, Self);
                }
                
            } catch (Exception ex) {

                Logger.Error(Self.Path.Name + ": Unhandled exception in KeyValueManagerActor HandleQueryKeyValueCmd", ex);
                // Load failures still get a reply, with Error and no data, so a caller waiting on
                // an ask gets an answer.
                Sender.Tell(new QueryKeyValueResult(null, QueryKeyValueResult.StatusEnum.Error), Self);
                
            }
        }

        /// <summary>
        /// Serialized whole, so the JSON file holds a single Data property wrapping the stored
        /// item.
        /// </summary>
        private class KeyValueCollection
        {
            public KeyValueCollection()
            {
                this.Data = null;
            }
            public KeyValueItem Data { set; get; }

            public static KeyValueCollection FromJson(string json)
            {
                KeyValueCollection mlc = Newtonsoft.Json.JsonConvert.DeserializeObject<KeyValueCollection>(json);
                return mlc;
            }

            public string ToJson()
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(this);
                return json;
            }
        }
    }
}
