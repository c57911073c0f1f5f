/*
 * Carries a search request scoped by tenant id and entity name, holding a key and search text; all
 * four are stored as given without checks.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.AzureSearchManager
{
    public class AzureSearchCmd
    {

        public AzureSearchCmd(String tenantId,string entityName,  string key, string search)
        {
            Key = key;
            EntityName = entityName;
            TenantId = tenantId;
            Search = search;
        }

        public String TenantId { get; set; }
        public string Search { get; set; }
        public string Key { get; set; }
          public string EntityName { get; set; }
    }
}
