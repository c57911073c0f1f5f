using System;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.EntityManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.SearchManager;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.SearchManager
{
    /// <summary>
    /// Handles indexing and lookup of entities. Indexing forwards a few entity fields to the index
    /// manager. Lookup asks the entity manager and answers the sender.
    /// </summary>
    public class SearchManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "SearchManagerActor";

        public SearchManagerActor()
        {
            Receive<IndexEntityCmd>(cmd => HandleIndexEntityCmd(cmd));
            Receive<SearchEntityCmd>(cmd => HandleSearchEntityCmd(cmd));
        }

        void HandleIndexEntityCmd(IndexEntityCmd cmd)
        {
            try
            {
                // Only Title, DocumentName and DocumentType go into the index, so other entity
                // fields cannot be found through this path.
                dynamic properties = new System.Dynamic.ExpandoObject();

                properties.Title = cmd.Entity.Title;
                properties.DocumentName = cmd.Entity.DocumentName;
                properties.DocumentType = cmd.Entity.DocumentType;

                // Sent with Tell and no reply goes back to the sender; a failure here is only
                // logged.
                ActorSystemRefs.IndexManager.Tell(new UpsertIndexCmd(cmd.EntityName, new IndexItem(cmd.Entity.Id.ToString(), properties)));
            }
            catch (Exception e)
            {
                Logger.Error($"{Self.Path.Name}: Unhandled exception in SearchManagerActor IndexEntityCmd", e);
            }
        }

        void HandleSearchEntityCmd(SearchEntityCmd cmd)
        {
            try
            {
                // Blocks this actor until the entity manager answers, so other messages wait in
                // the mailbox meanwhile.
                var result = AkkaHelper.StaticAkkaHelper.AskSync<LoadEntityResult>(ActorSystemRefs.EntityManager, new LoadEntityCmd(cmd.EntityName, cmd.EntityId));

                if (result != null && result.Status == LoadEntityResult.StatusEnum.OK)
                {
                    Sender.Tell(new SearchEntityEntityResult(result.Entity, SearchEntityEntityResult.StatusEnum.OK), Self);
                }
                else
                {
                    // A null reply or an Error status maps to Error. Any other non-OK status maps
                    // to NotFound.
                    Sender.Tell(new SearchEntityEntityResult(null, result == null || result.Status == LoadEntityResult.StatusEnum.Error ? SearchEntityEntityResult.StatusEnum.Error : SearchEntityEntityResult.StatusEnum.NotFound), Self);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{Self.Path.Name}: Unhandled exception in SearchManagerActor SearchEntityCmd", e);

                // The sender gets a reply on this path too, so a caller waiting on an ask is not
                // left without an answer.
                Sender.Tell(new SearchEntityEntityResult(null, SearchEntityEntityResult.StatusEnum.Error), Self);
            }
        }
    }
}
