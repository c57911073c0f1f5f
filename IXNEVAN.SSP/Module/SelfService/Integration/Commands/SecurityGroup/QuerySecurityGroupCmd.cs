/*
 * Request and reply for SecurityGroupManagerActor; the request names a tenant and page, and an
 * empty tenant falls back to the one SecurityGroupService takes from settings.
 */
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.SecurityGroup
{
    public class QuerySecurityGroupCmd
    {
        public QuerySecurityGroupCmd(string tenantGuid, string pageGuid)
        {
            PageGuid = pageGuid;
            TenantGuid = tenantGuid;
        }

        public string PageGuid { get; set; }
        public string TenantGuid { get; set; }
    }

    public class QuerySecurityGroupResult
    {
        /// <summary>
        /// The actor sends OK with downloaded plus fixed groups, NotFound with null when no group
        /// text came back, and Error with null after an exception.
        /// </summary>
        public QuerySecurityGroupResult(List<Integration.Actors.SecurityGroup.SelfServiceSecurityGroup> groups, StatusEnum status)
        {
            Groups = groups;
            Status = status;
        }

        public List<Integration.Actors.SecurityGroup.SelfServiceSecurityGroup> Groups { get; set; }

        public StatusEnum Status { get; set; }

        public enum StatusEnum
        {
            OK = 0,
            NotFound = 1,
            Error = 2,
        }
    }
}
