/*
 * Keeps a two-way permission index inside an Akka actor. For each user and collection it records
 * which object ids carry which permission codes, and for each object and collection it records
 * which users hold which codes. Records are loaded from the permission file store with a blocking
 * ask the first time they are needed, cached in two in-memory dictionaries, and written back with
 * a fire-and-forget save after each change. Add and remove commands update both sides, while the
 * two query commands read one side, merge the pairs and reply to the sender.
 */
using Akka.Actor;
using AkkaHelper;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Akka.DI.Core;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.PermissionsManager
{
    public class PermissionsManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "PermissionsManagerActor";

        /// <summary>
        /// Cache of user records, keyed by the lower-cased user id, the separator and the
        /// collection as given; for example "U100001" and "Sales" give "u100001¤Sales". Entries are
        /// added on first lookup and are not evicted.
        /// </summary>
        Dictionary<string, PermissionsForUser> userPermissionsStore = null;
        /// <summary>
        /// Cache of object records, keyed by the object id and the lower-cased collection; for
        /// example 42 and "Sales" give "42¤sales".
        /// </summary>
        Dictionary<string, PermissionsForObject> objectPermissionsStore = null;

        /// <summary>
        /// Persisted record of one user's grants in one collection. Permissions maps an
        /// "objectId¤code" key to the (objectId, code) pair, so each pair is stored once.
        /// </summary>
        private class PermissionsForUser
        {
            public PermissionsForUser(string userId, string collection)
            {
                this.Permissions = new Dictionary<string, Tuple<long,int>>();
                this.Collection = collection;
                this.UserId = userId;
            }

            public string UserId { get; set; }
            public string Collection { get; set; }
            public Dictionary<string, Tuple<long, int>> Permissions { get; set; }

            /// <summary>
            /// Rebuilds a record from the JSON that storePfu writes. Json.NET matches the
            /// constructor parameters to the UserId and Collection values by name.
            /// </summary>
            static public PermissionsForUser create(string json)
            {
                return JsonConvert.DeserializeObject<PermissionsForUser>(json);
            }
        }

        /// <summary>
        /// Mirror record for one object. Permissions maps a "userId¤code" key to the (userId, code)
        /// pair.
        /// </summary>
        private class PermissionsForObject
        {
            public PermissionsForObject(long objectId, string collection)
            {
                this.Permissions = new Dictionary<string, Tuple<string, int>>();
                this.Collection = collection;
                this.ObjectId = objectId;
            }

            public long ObjectId { get; set; }
            public string Collection { get; set; }
            public Dictionary<string, Tuple<string, int>> Permissions { get; set; }

            static public PermissionsForObject create(string json)
            {
                return JsonConvert.DeserializeObject<PermissionsForObject>(json);
            }
        }

        /// <summary>
        /// A named group: username is the group's own role name and Users lists its member ids.
        /// </summary>
        private class Group
        {
            public string[] Users { get; set; }
            public string username { get; set; }
        }

        private static Group maconomy = new Group { username ="timesheet.users@corp.example", Users = new string[] { "U100001", "U100002", "U100003", "U100004", "U100005" } };

        private static Group GDresources = new Group { username = "resources.group@corp.example", Users = new string[] { "U200001", "U200002" } };

        private static Group staffing = new Group { username = "staffing.team@corp.example", Users = new string[] { "U200001", "U200002", "U200003" } };
        private static Group it = new Group { username = "it.support@corp.example", Users = new string[] { "U300001", "U300002" } };

        /// <summary>
        /// These tables are static, so every instance of the actor reads the same groups;
        /// GetRolesForUser scans them in this order.
        /// </summary>
        private static Group[] groups = { maconomy, GDresources,staffing,it};

        /// <summary>
        /// Creates empty caches and binds each command type to its handler; ReceiveActor leaves any
        /// other message type unhandled.
        /// </summary>
        public PermissionsManagerActor()
        {
            this.userPermissionsStore = new Dictionary<string, PermissionsForUser>();
            this.objectPermissionsStore = new Dictionary<string, PermissionsForObject>();
            
            Receive<LoadPermissionsCmdNotUsed>(cmd => HandleLoadPermissionsCmd(cmd));
            Receive<AddPermissionCmd>(cmd => HandleAddPermissionCmd(cmd));
            Receive<RemovePermissionCmd>(cmd => HandleRemovePermissionCmd(cmd));
            Receive<QueryPermissionsOnObjectCmd>(cmd => HandleQueryPermissionsOnObjectCmd(cmd));
            Receive<QueryPermissionsForUserCmd>(cmd => HandleQueryPermissionsForUserCmd(cmd));
        }

        private void HandleLoadPermissionsCmd(LoadPermissionsCmdNotUsed cmd)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in PermissionsManagerActor LoadPermissionsCmd", ex);
                Sender.Tell(new LoadPermissionsResult(null, LoadPermissionsResult.StatusEnum.Error));
            }
        }

        /// <summary>
        /// Each overload joins two parts with the ¤ separator and differs only in which string part
        /// is lower-cased; numbers are formatted as they are. Int permission codes select the long
        /// overloads.
        /// </summary>
        private string generateKey(string first, long second)
        {
            return String.Format("{0}¤{1}", first.ToLower(), second);
        }

        private string generateKey(string first, string second)
        {
            return String.Format("{0}¤{1}", first.ToLower(), second);
        }

        private string generateKey(long first, long second)
        {
            return String.Format("{0}¤{1}", first, second);
        }

        private string generateKey(long first, string second)
        {
            return String.Format("{0}¤{1}", first, second.ToLower());
        }


        /// <summary>
        /// A NotFound status yields an empty record; any other status deserializes the returned
        /// JSON. The result replaces any cached entry, and AskSync blocks the actor until the file
        /// store answers.
        /// </summary>
        private void loadPermissionsForUser(string userId, string collection)
        {
            var result = ActorSystemRefs.PermissionFileStore.AskSync<LoadFileResult>(new LoadFileCmd(userId, "user", collection, LoadFileCmd.FileType.Json));
            var key = generateKey(userId, collection);
            var pfu = result.Status == LoadFileResult.StatusEnum.NotFound ? new PermissionsForUser(userId, collection) : PermissionsForUser.create(result.Json);
            this.userPermissionsStore[key] = pfu;
        }

        private void loadPermissionsForObject(long objectId, string collection)
        {
            // Here the collection comes before the "permission" tag, while user loads put "user"
            // before the collection; storePfo uses the same order as this call, so object loads
            // and saves address the same file.
            var result = ActorSystemRefs.PermissionFileStore.AskSync<LoadFileResult>(new LoadFileCmd(objectId, collection, "permission", LoadFileCmd.FileType.Json));
            var key = generateKey(objectId, collection);
            var pfo = result.Status == LoadFileResult.StatusEnum.NotFound ? new PermissionsForObject(objectId, collection) : PermissionsForObject.create(result.Json);
            this.objectPermissionsStore[key] = pfo;
        }

        /// <summary>
        /// Returns the cached record and loads it only on a cache miss. The term argument is the
        /// collection and forms part of the key.
        /// </summary>
        private PermissionsForUser getPermissionsForUser(string userId, string term)
        {
            var key = generateKey(userId, term);
            if (!userPermissionsStore.ContainsKey(key))
            {
                loadPermissionsForUser(userId, term);
            }
            return userPermissionsStore[key];
        }

        private PermissionsForObject getPermissionsForObject(long objectId, string term)
        {
            var key = generateKey(objectId, term);
            if (!objectPermissionsStore.ContainsKey(key))
            {
                loadPermissionsForObject(objectId, term);
            }
            return objectPermissionsStore[key];
        }

        /// <summary>
        /// Sends the whole serialized record without waiting for confirmation; the cache already
        /// holds the change, so later reads in this actor come from memory.
        /// </summary>
        private void storePfu(PermissionsForUser pfu)
        {
            var json = JsonConvert.SerializeObject(pfu);
            ActorSystemRefs.PermissionFileStore.Tell(new SaveFileCmd(pfu.UserId, "user", pfu.Collection, json));
        }

        private void storePfo(PermissionsForObject pfo)
        {
            var json = JsonConvert.SerializeObject(pfo);
            ActorSystemRefs.PermissionFileStore.Tell(new SaveFileCmd(pfo.ObjectId, pfo.Collection, "permission", json));
        }

        /// <summary>
        /// The key is built from the object id and the code, so 42 and 2 give "42¤2". Adding a pair
        /// that already exists overwrites it with the same value and still saves.
        /// </summary>
        private void AddPermission(PermissionsForUser pfu, long objectId, int permission)
        {
            var key = generateKey(objectId, permission);
            pfu.Permissions[key] = new Tuple<long, int>(objectId, permission);
            storePfu(pfu);
        }

        /// <summary>
        /// The record is saved only when the pair was present, so removing a grant that is absent
        /// writes nothing.
        /// </summary>
        private void RemovePermission(PermissionsForUser pfu, long objectId, int permission)
        {
            var key = generateKey(objectId, permission);
            if (pfu.Permissions.ContainsKey(key))
            {
                pfu.Permissions.Remove(key);
                storePfu(pfu);
            }
        }

        /// <summary>
        /// The user id is lower-cased in the key, so "U100001" and 2 give "u100001¤2". If the
        /// upper-case key "U100001¤2" already exists, that key and an upper-cased user id are used
        /// instead, so the existing entry is overwritten rather than a second lower-case entry
        /// being added.
        /// </summary>
        private void AddPermission(PermissionsForObject pfo, string userId, int permission)
        {
            var key = generateKey(userId, permission);
            if(pfo.Permissions.ContainsKey(key.ToUpper()))
            {
                key = key.ToUpper();
                userId = userId.ToUpper();
            }
            pfo.Permissions[key] = new Tuple<string, int>(userId, permission);
            storePfo(pfo);
        }

        /// <summary>
        /// An existing upper-case key is preferred, as in AddPermission, with the lower-case key as
        /// the fallback; the record is saved only if one of them was found.
        /// </summary>
        private void RemovePermission(PermissionsForObject pfo, string userId, int permission)
        {
            var key = generateKey(userId, permission);
            if(pfo.Permissions.ContainsKey(key.ToUpper()))
            {
                key = key.ToUpper();
                
            }
            if (pfo.Permissions.ContainsKey(key))
            {
                pfo.Permissions.Remove(key);
                storePfo(pfo);
            }
        }

        /// <summary>
        /// Updates the user side first and then the object side, and each side saves on its own.
        /// This handler sends no reply to the sender.
        /// </summary>
        private void HandleAddPermissionCmd(AddPermissionCmd cmd)
        {
            try
            {
                var pfu = getPermissionsForUser(cmd.UserId, cmd.Collection);
                AddPermission(pfu, cmd.ObjectId, (int)cmd.Permission);
                var pfo = getPermissionsForObject(cmd.ObjectId, cmd.Collection);
                AddPermission(pfo, cmd.UserId, (int)cmd.Permission);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in PermissionsManagerActor AddPermissionCmd", ex);
            }
        }

        /// <summary>
        /// Removes every grant on the object in this collection. Each (userId, code) pair the
        /// object holds is deleted from that user's record, then the object's map is cleared and
        /// saved, and OK is sent.
        /// </summary>
        private void HandleRemovePermissionCmd(RemovePermissionCmd cmd)
        {
            try
            {
                var pfo = getPermissionsForObject(cmd.ObjectId, cmd.Collection);
                foreach(var p in pfo.Permissions.Values)
                {
                    var userId = p.Item1;
                    var permission = p.Item2;

                    var pfu = getPermissionsForUser(userId, cmd.Collection);
                    RemovePermission(pfu, cmd.ObjectId, permission);
                }
                // The map is cleared only after the loop, because removing entries while
                // enumerating Values would make the enumerator throw.
                pfo.Permissions.Clear();
                storePfo(pfo);
                Sender.Tell(new RemovePermissionResult(RemovePermissionResult.StatusEnum.OK));


            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in PermissionsManagerActor AddPermissionCmd", ex);
                Sender.Tell(new RemovePermissionResult(RemovePermissionResult.StatusEnum.Error));
            }
        }

        /// <summary>
        /// Returns the name itself, followed by the role name of each group whose Users contains
        /// it, compared without regard to case. For example, "u200001" matches the second and third
        /// groups and yields three entries.
        /// </summary>
        private string[] GetRolesForUser(string username)
        {
            var lst = new List<string>();
            lst.Add(username);
            foreach (var group in groups)
            {
                if (group.Users.Contains(username, StringComparer.OrdinalIgnoreCase))
                {
                    lst.Add(group.username);
                }
            }

            return lst.ToArray();
        }

        private void HandleQueryPermissionsOnObjectCmd(QueryPermissionsOnObjectCmd cmd)
        {
            try
            {
                var list = new List<Tuple<string, int>>();

                var pfo = getPermissionsForObject(cmd.ObjectId, cmd.Collection);
                var l = pfo.Permissions.Select(d => d.Value).ToList();
                list.AddRange(l);
                // Tuple equality compares values, so Distinct drops repeated (userId, code) pairs.
                list = list.Distinct().ToList();

                var result = new QueryPermissionsOnObjectResult(list, QueryPermissionsOnObjectResult.StatusEnum.OK);

                Sender.Tell(result);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in PermissionsManagerActor QueryPermissionsCmd", ex);
                Sender.Tell(new QueryPermissionsOnObjectResult(null, QueryPermissionsOnObjectResult.StatusEnum.Error));
            }
        }

        private void HandleQueryPermissionsForUserCmd(QueryPermissionsForUserCmd cmd)
        {
            try
            {
                var list = new List<Tuple<long, int>>();

                foreach (var role in cmd.Roles)
                {
                    // Each role is loaded as its own user record, so a group's role name is looked
                    // up the same way as a user id.
                    var pfu = getPermissionsForUser(role, cmd.Collection);
                    var l = pfu.Permissions.Select(d => d.Value).ToList();
                    list.AddRange(l);
                }

                // Merges the roles without repeats: a role granting (42, 2) and another granting
                // (42, 2) and (7, 1) produce a reply of (42, 2) and (7, 1).
                list = list.Distinct().ToList();

                var result = new QueryPermissionsForUserResult(list, QueryPermissionsForUserResult.StatusEnum.OK);

                Sender.Tell(result);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in PermissionsManagerActor QueryPermissionsCmd", ex);
                Sender.Tell(new QueryPermissionsForUserResult(null, QueryPermissionsForUserResult.StatusEnum.Error));
            }
        }

        /// <summary>
        /// Nothing is preloaded at start, and records are fetched lazily by the getters.
        /// </summary>
        protected override void PreStart()
        {
        }
    }
}
