/*
 * Contract for obtaining the actor system and for creating root or child actors by type and name.
 */
using Akka.Actor;

namespace IXNEVAN.SSP.Common.Interfaces
{
    public interface IActorFactoryService
    {
        ActorSystem GetActorSystem();
        IActorRef CreateRootActor<T>(string actorName);
        IActorRef CreateActor<T>(IUntypedActorContext context, string actorName);
        IActorRef CreateActor<T>(IActorContext context, string actorName);
    }
}
