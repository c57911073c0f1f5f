/*
 * Keeps entities in an in-memory cache keyed by entity name and id, backed by the entity file
 * store, and answers load, upsert and update messages. Saving writes each entity as two files
 * (metadata without its Json payload, and the payload itself), plus a search index entry and the
 * last issued id. Loading reads both files back and rejoins them. New ids come from a counter
 * seeded from configuration and then, in PreStart, from the key-value store.
 */
using Akka.Actor;
using AutoMapper;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.EntityManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.KeyValueManager;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using static IXNEVAN.SSP.Module.SelfService.Integration.Commands.EntityManager.LoadEntityResult;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.EntityManager
{
    public class EntityManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "EntityManagerActor";
        /// <summary>
        /// Cache of loaded or saved entities. Its keys are the strings built by makeEntityKey, such
        /// as "Order_601", even though the key type is object.
        /// </summary>
        Dictionary<object, global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity> store = null;
        IMapper mapper = null;
        /// <summary>
        /// Last id handed out, so a new entity without an id gets LastId + 1. The 600 is replaced
        /// in the constructor by the FirstId setting, and then in PreStart by any persisted value.
        /// </summary>
        long LastId = 600;
        string actorKey = "entityManager";

        public EntityManagerActor()
        {
            store = new Dictionary<object, global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity>();

            // FirstId must be present and parse as a long, otherwise Int64.Parse throws and the
            // actor cannot be created.
            LastId = Int64.Parse(ConfigurationManager.AppSettings["FirstId"]);

            Receive<LoadEntityCmd>(cmd => HandleLoadEntityCmd(cmd));
            Receive<UpsertEntityCmd>(cmd => HandleInsertEntityCmd(cmd));
            Receive<UpdateEntityCmd>(cmd => HandleUpdateEntityCmd(cmd));

            // Self-map of Entity that skips Json, so the serialized "entity" file carries only the
            // metadata while the payload goes to a separate "entityData" file.
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity, global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity>()
                    .ForMember(x => x.Json, opt => opt.Ignore());
            });

            mapper = new Mapper(config);


        }

        /// <summary>
        /// Replies OK with the entity, NotFound when GetEntity returns null (not cached and either
        /// file load failed), or Error when anything throws.
        /// </summary>
        void HandleLoadEntityCmd(LoadEntityCmd cmd)
        {
            try
            {
                var entity = GetEntity(cmd.EntityName, cmd.EntityId);

                if (entity != null)
                {
                    var res = new LoadEntityResult(entity, LoadEntityResult.StatusEnum.OK);
                    Sender.Tell(res, Self);
                }
                else
                {
                    Sender.Tell(new LoadEntityResult(null, LoadEntityResult.StatusEnum.NotFound), Self);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{this.Self.Path.Name}: Unhandled exception in EntityManagerActor LoadEntityCmd", e);

                Sender.Tell(new LoadEntityResult(null, LoadEntityResult.StatusEnum.Error), Self);

            }
        }

        /// <summary>
        /// Builds the searchable properties sent with the index entry: title, document name and
        /// document type only.
        /// </summary>
        private dynamic getProperties(global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity entity)
        {
            dynamic obj = new System.Dynamic.ExpandoObject();

            obj.Title = entity.Title;
            obj.DocumentName = entity.DocumentName;
            obj.DocumentType = entity.DocumentType;

            return obj;
        }
        /// <summary>
        /// All four messages are fire-and-forget Tells, so the caller gets its result before the
        /// writes are confirmed. The current LastId is persisted on every save, updates included,
        /// so it survives restarts.
        /// </summary>
        void StoreEntity(string entityName, global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity entity)
        {
            string idStr = entity.Id.ToString();

            var entityJson = JsonConvert.SerializeObject(mapper.Map<global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity>(entity));

            ActorSystemRefs.EntityFileStore.Tell(new SaveFileCmd(idStr, entityName, "entity", entityJson));
            ActorSystemRefs.EntityFileStore.Tell(new SaveFileCmd(idStr, entityName, "entityData", entity.Json));

            ActorSystemRefs.IndexManager.Tell(new UpsertIndexCmd(entityName, new IndexItem(idStr, getProperties(entity))));

            ActorSystemRefs.KeyValueManager.Tell(new UpsertKeyValueCmd(actorKey, new LastIdItem<long>(LastId)));
        }

        /// <summary>
        /// A missing reply counts as a failed load.
        /// </summary>
        bool resultOK(LoadFileResult r1)
        {
            return r1 != null && r1.Status == LoadFileResult.StatusEnum.OK;
        }
        bool resultOK(LoadFileResult r1, LoadFileResult r2)
        {
            return resultOK(r1) && resultOK(r2);
        }
        global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity GetEntity(string entityName, object id)
        {
            string idStr = id.ToString();

            string key = makeEntityKey(entityName, idStr);
            global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity e = null;

            // On a cache miss both files are requested, and their replies are returned directly.
            // The entity is cached only when both loads succeed; otherwise null is returned and
            // the next call asks the file store again.
            if (!store.ContainsKey(key))
            {
                var fileJsonResult = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.EntityFileStore, new LoadFileCmd(idStr, entityName, "entity", LoadFileCmd.FileType.Json));
                var fileDataJsonResult = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.EntityFileStore, new LoadFileCmd(idStr, entityName, "entityData", LoadFileCmd.FileType.Json));

                if (resultOK(fileJsonResult, fileDataJsonResult))
                {
                    e = JsonConvert.DeserializeObject<global::IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity>(fileJsonResult.Json);
                    e.Json = fileDataJsonResult.Json;

                    store.Add(key, e);
                }
            }
            if (store.ContainsKey(key))
            {
                e = store[key];
            }
            return e;
        }

        /// <summary>
        /// Returns null if either part is null. A null key then makes the Dictionary lookups throw
        /// ArgumentNullException, which the handlers turn into an Error reply or a log entry.
        /// </summary>
        private string makeEntityKey(string entityName, string idStr)
        {
            if (entityName == null || idStr == null)
                return null;

            var res = entityName + "_" + idStr;

            return res;
        }

        void HandleInsertEntityCmd(UpsertEntityCmd cmd)
        {
            try
            {
                // Only entities without an id get a new one: with LastId at 600 the entity
                // receives 601 and LastId stays 601. An entity that already has an id overwrites
                // any cached entry with the same key.
                if (cmd.Entity.Id == null)
                {
                    LastId++;
                    var lastId = LastId;
                    cmd.Entity.Id = lastId;
                }

                var id = cmd.Entity.Id.ToString();
                string key = makeEntityKey(cmd.EntityName, id);

                // The cache is filled before the writes are sent, so later loads on this actor see
                // the entity at once.
                store[key] = cmd.Entity;
                StoreEntity(cmd.EntityName, cmd.Entity);

                var res = new InsertEntityResult(id, InsertEntityResult.StatusEnum.OK);
                Sender.Tell(res, Self);
            }
            catch (Exception e)
            {
                Logger.Error($"{this.Self.Path.Name}: Unhandled exception in EntityManagerActor UpsertEntityCmd", e);

                // The error reply carries 0 as id, whereas the success reply carries the id
                // string.
                Sender.Tell(new InsertEntityResult(0, InsertEntityResult.StatusEnum.Error), Self);
            }
        }
        /// <summary>
        /// Replaces an existing entity only. An entity with no id, or one found neither in the
        /// cache nor in the files, is ignored, and no reply is sent in any case.
        /// </summary>
        void HandleUpdateEntityCmd(UpdateEntityCmd cmd)
        {
            try
            {
                if (cmd.Entity.Id != null)
                {
                    string idStr = cmd.Entity.Id.ToString();

                    var e = GetEntity(cmd.EntityName, idStr);
                    if (e != null)
                    {
                        string key = makeEntityKey(cmd.EntityName, idStr);

                        store[key] = cmd.Entity;
                        StoreEntity(cmd.EntityName, cmd.Entity);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{this.Self.Path.Name}: Unhandled exception in EntityManagerActor UpdateEntityCmd", e);
            }
        }


        /// <summary>
        /// Runs after the constructor, so a persisted last id overrides the FirstId setting. When
        /// none can be read, the current value is written so the next start finds it.
        /// </summary>
        protected override void PreStart()
        {
            var res = AkkaHelper.StaticAkkaHelper.AskSync<QueryKeyValueResult>(ActorSystemRefs.KeyValueManager, new QueryKeyValueCmd(actorKey));

            if ((res != null) && (res.Status == QueryKeyValueResult.StatusEnum.OK))
            {
                LastId = res.QueryResult.Properties.LastId;
            }
            else
            {
                ActorSystemRefs.KeyValueManager.Tell(new UpsertKeyValueCmd(actorKey, new LastIdItem<long>(LastId)));
            }
        }
    }
}
