using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.SecurityGroup;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TaskManager;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Common;
using Newtonsoft.Json;
using System.IO;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.SecurityGroup
{
    /// <summary>
    /// Property names are lower case, so Newtonsoft's default settings write these exact spellings
    /// as JSON keys.
    /// </summary>
    public class WorkflowUser
    {
        public string id { get; set; }
        public string email { get; set; }
    }

    public class WorkflowGroup
    {
        public List<WorkflowUser> users { get; set; }
        public string id { get; set; }
        public string email { get; set; }
    }

    /// <summary>
    /// One entry of the list returned in QuerySecurityGroupResult.Groups.
    /// </summary>
    public class SelfServiceSecurityGroup
    {
        public string[] Users { get; set; }
        public string username1 { get; set; }
        public string username2 { get; set; }
    }

    public class SecurityGroupManagerActor : ReceiveActor
    {
        /// <summary>
        /// Actor name
        /// </summary>
        public const string CONST_NAME = "SecurityGroupManagerActor";

        /// <summary>
        /// The constructor for all actors don't have to implement these, there is a default constructor
        /// </summary>
        public SecurityGroupManagerActor()
        {
            /// <summary>
            /// Handle each type of message using the pattern match inherited from the ReceiveActor parent class
            /// You can handle each individual message or a hierarchy for example Pet base message and Cat, Dog are
            /// derived classes and you are interested if any kind of Pet call with Receive<Pet>
            /// You can declare multiple Receive methods in your actor and Akka .net will sort it out, no if/then logic needed
            /// See https://getakka.net/articles/actors/receive-actor-api.html for more information
            /// </summary>
            Receive<QuerySecurityGroupCmd>(cmd =>
            {
                HandleQuerySecurityGroupsCmd(cmd);
            });
        }

        /// <summary>
        /// SecurityGroups class container
        /// </summary>
        private class SecurityGroupData
        {
            public SecurityGroupData(List<Integration.Actors.SecurityGroup.SelfServiceSecurityGroup> data)
            {
                Data = data;
            }

            /// <summary>
            /// Default constructor is needed if not defined when there are other constructors
            /// </summary>
            public SecurityGroupData()
            {
                Data = null;
            }

            public List<Integration.Actors.SecurityGroup.SelfServiceSecurityGroup> Data { get; set; }

            /// <summary>
            /// Deserialize json to class instance
            /// </summary>
            /// <param name="json"></param>
            /// <returns></returns>
            public static SecurityGroupData FromJson(string json)
            {
                // Malformed json throws here, and the literal "null" returns null instead of an
                // instance.
                return JsonConvert.DeserializeObject<SecurityGroupData>(json);
            }

            /// <summary>
            /// Serialize the instance data to json
            /// </summary>
            /// <returns></returns>
            public string ToJson()
            {
                return JsonConvert.SerializeObject(this);
            }
        }

        /// <summary>
        /// Load SecurityGroups via the security group service
        /// </summary>
        /// <param name="tenantGuid"></param>
        /// <param name="pageGuid"></param>
        /// <returns></returns>
        private SecurityGroupData LoadSecurityGroups(string tenantGuid, string pageGuid)
        {
            var groupService = new SecurityGroupService();
            // The wrapper is never null here. A null list from the service is kept in Data and
            // becomes a NotFound reply.
            var result = new SecurityGroupData(groupService.DownloadSecurityGroups(tenantGuid, pageGuid));
            Logger.Info(Self.Path.Name + ": SecurityGroups downloaded");
            return result;
        }

        /// <summary>
        /// Replies to Sender exactly once on every path. OK carries the list, and an empty list
        /// still counts as OK. NotFound and Error carry null groups.
        /// </summary>
        private void HandleQuerySecurityGroupsCmd(QuerySecurityGroupCmd cmd)
        {
            try
            {
                Logger.Info(Self.Path.Name + ": HandleQuerySecurityGroupsCmd start PageGuid:" + cmd.PageGuid);
                var result = LoadSecurityGroups(cmd.TenantGuid, cmd.PageGuid);
                if (result != null && result.Data != null)
                {
                    var querySecurityGroupResult = new QuerySecurityGroupResult(result.Data, QuerySecurityGroupResult.StatusEnum.OK);
                    // Sender is valid only while this message is being handled, so the reply must
                    // be sent before returning.
                    Sender.Tell(querySecurityGroupResult, Self);
                }
                else
                {
                    var querySecurityGroupResult = new QuerySecurityGroupResult(null, QuerySecurityGroupResult.StatusEnum.NotFound);
                    Sender.Tell(querySecurityGroupResult, Self);
                }
            }
            catch (Exception ex)
            {
                // Because every exception is caught, the asker always gets an Error reply instead
                // of waiting for a timeout, and the supervisor never restarts the actor.
                Logger.Error(Self.Path.Name + ": Unhandled exception in SecurityGroupManagerActor HandleQuerySecurityGroupsCmd", ex);
                Sender.Tell(new QuerySecurityGroupResult(null, QuerySecurityGroupResult.StatusEnum.Error), Self);
            }
        }
    }
}
