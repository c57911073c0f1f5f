/*
 * Defines the reply to a search, a status plus an optional list of string pairs, and an index
 * command that sends string pairs for one id under a tenant and entity.
 */
using System;
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.AzureSearchManager
{
    public class AzureSearchResult
    {
        /// <summary>
        /// Leaves Data null, so code reading Data after this constructor must handle null.
        /// </summary>
        public AzureSearchResult(AzureSearchResult.AzureStatusEnum status)
        {
            Status = status;

        }
        public AzureSearchResult(AzureSearchResult.AzureStatusEnum status, List<Tuple<string, string>> data)
        {
            Status = status;
            Data = data;

        }
        public AzureStatusEnum Status { get; set; }
        public List<Tuple<string, string>> Data { get; set; }
        /// <summary>
        /// OK is 0 and the enum default, so an unset Status reads as OK.
        /// </summary>
        public enum AzureStatusEnum
        {
            OK,
            NotFound,
            Error
        };
    }
     

    public class AzureIndexCmd
    {

        public AzureIndexCmd(string tenantId,string entityName, string id, List<Tuple<string,string>> data)
        {
            EntityName = entityName;
            TenantId = tenantId;
            Id = id;
            Data = data;
        }
        

        public List<Tuple<string, string>> Data { get; set; }
        public String  TenantId  { get; set; }
        public string Id { get; set; }

        public string EntityName { get; set; }
    
    }
}
