/*
 * Plain message classes for entity storage requests: a caller builds a load, upsert, open or
 * update command that names an entity and an identifier, and LoadEntityResult and
 * InsertEntityResult carry the outcomes as data paired with a status. No constructor here
 * validates its input, and every property can be reassigned after construction.
 */
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.EntityManager
{
    // load
    public class LoadEntityCmd
    {
        public LoadEntityCmd(string entityName, object entityId)
        {
            EntityId = entityId;
            EntityName = entityName;
        }
        public object EntityId { get; set; }
        public string EntityName { get; set; }
    }
    // load result
    public class LoadEntityResult
    {
        /// <summary>
        /// Each result nests its own StatusEnum, so LoadEntityResult.StatusEnum.OK and
        /// InsertEntityResult.StatusEnum.OK are different types; only the load result offers
        /// NotFound.
        /// </summary>
        public enum StatusEnum { OK, NotFound, Error }
        public LoadEntityResult(Entity entity, StatusEnum status)
        {
            Entity = entity;
            Status = status;
        }
        public Entity Entity { get; set; }
        public StatusEnum Status { get; set; }
    }

    // insert
    public class UpsertEntityCmd
    {
        public UpsertEntityCmd(string entityName, Entity entity)
        {
            EntityName = entityName;
            Entity = entity;
        }

        public string EntityName { get; set; }
        public Entity Entity { get; set; }
    }

    // open
    public class OpenEntityCmd
    {
        public OpenEntityCmd(long id)
        {
            Id = id;
        }
        public long Id { get; set; }
    }
    // insert result
    public class InsertEntityResult
    {
        public enum StatusEnum { OK, Error }
        public InsertEntityResult(object id, StatusEnum status)
        {
            Id = id;
            Status = status;
        }
        public object Id { get; set; }
        public StatusEnum Status { get; set; }
    }

    // update
    public class UpdateEntityCmd
    {
        public UpdateEntityCmd(string entityName, string id, Entity entity)
        {
            Entity = entity;
            Id = id;
            EntityName = entityName;
        }

        public Entity Entity { get; set; }
        /// <summary>
        /// Identifier types differ across these messages: object for load and for the insert
        /// result, long for open, and string here for update.
        /// </summary>
        public string Id { get; set; }
        public string EntityName { get; set; }
    }
}
