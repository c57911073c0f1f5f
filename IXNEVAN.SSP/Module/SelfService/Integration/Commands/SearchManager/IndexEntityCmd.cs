/*
 * Requests indexing an Entity object under an entity name, storing both exactly as passed.
 */
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.SearchManager
{
    public class IndexEntityCmd
    {

        public IndexEntityCmd(string entityName, Entity entity)
        {
            EntityName = entityName;
            Entity = entity;
        }

        public string EntityName { get; set; }
        public Entity Entity { get; set; }
    }
}
