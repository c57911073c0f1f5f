/*
 * Looks up an entity by name and an id typed as object, so any id type, such as long or string,
 * can be passed.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.SearchManager
{
    public class SearchEntityCmd
    {

        public SearchEntityCmd(string entityName, object entityId)
        {
            EntityId = entityId;
            EntityName = entityName;
        }
        public object EntityId { get; set; }
        public String EntityName { get; set; }
    }
}
