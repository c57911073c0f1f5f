/*
 * Holds one workflow load's state: a tenant guid, an auth token, the top process and a list of all
 * processes, stamped with the local time it was built.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow
{
    public class WFContext
    {
        public WFContext()
        {
            // Starts with a new top process and an empty list, so neither is null until a setter
            // replaces it.
            topProcess = new WorkflowProcessModel();
            this.loaded = DateTime.Now;
            AllProcesses = new List<WorkflowProcessModel>();

        }
        public DateTime loaded { get; set; }
         
        public string tenantGuid { get; set; }
        public string authToken { get; set; }

        public WorkflowProcessModel topProcess { get; set; }

        public List<WorkflowProcessModel> AllProcesses { get; set; }
    }
}
