// Stand-in for the Azure Search index (Microsoft.Azure.Search is not served and Azure cannot be reached here):
// a local index per tenant and entity, kept in the index file store as azuresearch/<tenant>/<entity>.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.AzureSearchManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using Newtonsoft.Json;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.AzureSearchManager
{
    /// <summary>
    /// Keeps one search index per tenant and entity in memory. It is loaded on first use from the
    /// index file store as azuresearch/&lt;tenant&gt;/&lt;entity&gt;.json and written back whole
    /// after every index command.
    /// </summary>
    public class AzureSearchManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "AzureSearchManagerActor";

        // tenant/entity -> document id -> field -> value
        private readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> indexes = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

        public AzureSearchManagerActor()
        {
            Receive<AzureIndexCmd>(cmd => HandleAzureIndexCmd(cmd));
            Receive<AzureSearchCmd>(cmd => HandleAzureSearchCmd(cmd));
        }

        private Dictionary<string, Dictionary<string, string>> GetIndex(string tenantId, string entityName)
        {
            string key = tenantId + "/" + entityName;
            if (!indexes.ContainsKey(key))
            {
                var result = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.IndexFileStore, new LoadFileCmd(tenantId, "azuresearch", entityName, LoadFileCmd.FileType.Json));
                // A missing or failed load starts an empty index. The next index command then
                // saves that over the stored file.
                indexes[key] = result != null && result.Status == LoadFileResult.StatusEnum.OK
                    ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(result.Json)
                    : new Dictionary<string, Dictionary<string, string>>();
            }
            return indexes[key];
        }

        void HandleAzureIndexCmd(AzureIndexCmd cmd)
        {
            try
            {
                var index = GetIndex(cmd.TenantId, cmd.EntityName);
                // Indexing replaces all fields of the document. A duplicate field name in Data
                // throws before the assignment, so the document and the stored file stay
                // unchanged.
                index[cmd.Id] = cmd.Data.ToDictionary(x => x.Item1, x => x.Item2);
                ActorSystemRefs.IndexFileStore.Tell(new SaveFileCmd(cmd.TenantId, "azuresearch", cmd.EntityName, JsonConvert.SerializeObject(index)));
            }
            catch (Exception e)
            {
                Logger.Error($"{Self.Path.Name}: Unhandled exception in AzureSearchManagerActor AzureIndexCmd", e);
            }
        }

        /// <summary>
        /// The distinct values of the field Key (of any field when Key is null) that contain Search, with the id of a document that has each.
        /// </summary>
        void HandleAzureSearchCmd(AzureSearchCmd cmd)
        {
            try
            {
                // A null Search matches every non-null value, since every string contains "".
                var search = cmd.Search ?? "";
                // Each distinct value is returned once, with the id of the first document in index
                // order that has it, sorted by value. For example, documents "1" and "2" both with
                // city "Oslo" searched for "os" give one hit. Grouping is case-sensitive, so
                // "Oslo" and "oslo" are two hits.
                var hits = GetIndex(cmd.TenantId, cmd.EntityName)
                    .SelectMany(document => document.Value
                        .Where(field => (cmd.Key == null || field.Key == cmd.Key) && field.Value != null && field.Value.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                        .Select(field => new Tuple<string, string>(document.Key, field.Value)))
                    .GroupBy(x => x.Item2)
                    .Select(x => x.First())
                    .OrderBy(x => x.Item2)
                    .ToList();

                // An empty hit list is reported as NotFound, not as OK with no items.
                Sender.Tell(new AzureSearchResult(hits.Count > 0 ? AzureSearchResult.AzureStatusEnum.OK : AzureSearchResult.AzureStatusEnum.NotFound, hits), Self);
            }
            catch (Exception e)
            {
                Logger.Error($"{Self.Path.Name}: Unhandled exception in AzureSearchManagerActor AzureSearchCmd", e);
                Sender.Tell(new AzureSearchResult(AzureSearchResult.AzureStatusEnum.Error), Self);
            }
        }
    }
}
