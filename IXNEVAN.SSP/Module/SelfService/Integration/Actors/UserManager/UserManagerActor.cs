/*
 * Keeps one user record per username in memory and persists it as a JSON file through the user
 * file store actor. LoadKeyValueCollection serves a cached wrapper or, on a cache miss, asks the
 * store for the user's "info" file and caches the result. The upsert handler replaces the record,
 * and SaveUserItem updates the cache before telling the store to write. The query handler replies
 * with OK, NotFound or Error, while upserts get no reply.
 */
using System;
using Akka.Actor;
using System.Collections.Generic;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.UserManager;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Common.Logging;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.UserManager
{
    public class UserManagerActor: ReceiveActor
    {
        public const string CONST_NAME = "UserManagerActor";
        /// <summary>
        /// Keyed by username exactly as given, with the default case-sensitive comparer, so names
        /// differing only in case are separate entries and files.
        /// </summary>
        private Dictionary<string, UserObject> store = null;

        public UserManagerActor()
        {
            store = new Dictionary<string, UserObject>();

            Receive<UpsertUserCmd>(cmd => HandleUpsertKeyValueCmd(cmd));
            Receive<QueryUserCmd>(cmd => HandleQueryKeyValueCmd(cmd));
        }

        private void SaveUserItem(string username, UserObject uo)
        {
            store[username] = uo;
            // The cache is updated first and then a fire-and-forget write is sent, so queries see
            // the new record at once.
            ActorSystemRefs.UserFileStore.Tell(new SaveFileCmd(username, "user", "info", uo.ToJson()));
        }

        private UserObject LoadKeyValueCollection(string username)
        {
            if (store.ContainsKey(username)) {
                return store[username];
            }

            UserObject uo = null;

            // Any status other than OK or NotFound throws before caching, so the user is looked up
            // in the store again on the next command.
            LoadFileResult fr = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.UserFileStore, new LoadFileCmd(username, "user", "info", LoadFileCmd.FileType.Json));

            if (fr.Status == LoadFileResult.StatusEnum.OK) {
                uo = UserObject.FromJson(fr.Json);
            } else if (fr.Status == LoadFileResult.StatusEnum.NotFound) {
                uo = new UserObject();
            } else {
                throw new Exception("Can not load the user " + username);
            }

            store[username] = uo;
            return uo;
        }

        private void HandleUpsertKeyValueCmd(UpsertUserCmd cmd)
        {
            try {
                UserObject uo = LoadKeyValueCollection(cmd.Username);
                // The whole record is replaced, not merged field by field.
                uo.Data = cmd.UserItem;
                SaveUserItem(cmd.Username, uo);
            } catch (Exception ex) {

                Logger.Error(Self.Path.Name + ": Unhandled exception in UserManagerActor UpsertUserCmd", ex);
            }
        }

        private void HandleQueryKeyValueCmd(QueryUserCmd cmd)
        {
            try {
                UserObject uo = LoadKeyValueCollection(cmd.Username);

                // An unknown username loads as an empty wrapper with null Data, which gives
                // NotFound.
                if (uo != null && uo.Data != null) {
                    QueryUserResult result = new QueryUserResult(uo.Data, QueryUserResult.StatusEnum.OK);
                    Sender.Tell(result, Self);
                } else {
                    QueryUserResult result = new QueryUserResult(null, QueryUserResult.StatusEnum.NotFound);
                    Sender.Tell(result, Self);
                }
                
            } catch (Exception ex) {

                Logger.Error(Self.Path.Name + ": Unhandled exception in UserManagerActor QueryUserCmd", ex);
                Sender.Tell(new QueryUserResult(null, QueryUserResult.StatusEnum.Error), Self);
                
            }
        }

        /// <summary>
        /// The wrapper is serialized whole, so the stored JSON holds the user item under Data.
        /// </summary>
        private class UserObject
        {
            public UserObject()
            {
                this.Data = null;
            }
            public UserItem Data { set; get; }
            public static UserObject FromJson(string json)
            {
                UserObject mlc = Newtonsoft.Json.JsonConvert.DeserializeObject<UserObject>(json);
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
