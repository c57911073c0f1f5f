/*
 * Creates Akka.NET actors whose Props come from the dependency-injection resolver attached to the
 * actor system, so actor constructors receive container-resolved services. Root actors are built
 * on the system given at construction. Child actors are built under a supplied actor context and
 * reused by name.
 */
using System;
using Akka.Actor;
using Akka.DI.Core;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Common.Logging;

namespace IXNEVAN.SSP.Common
{
    public class ActorFactoryService : IActorFactoryService
    {
        private readonly ActorSystem _actorSystem;

        public ActorFactoryService(ActorSystem actorSystem)
        {
            _actorSystem = actorSystem;
        }

        public ActorSystem GetActorSystem()
        {
            return _actorSystem;

        }

        public IActorRef CreateRootActor<T>(string actorName)
        {
            Logger.Info("- Root actor: " + actorName);
            return _actorSystem.ActorOf(_actorSystem.DI().Props(typeof(T)), actorName);
        }

        public IActorRef CreateActor<T>(IUntypedActorContext context, string actorName)
        {
            // Child returns Nobody when no child has that name. A repeated call therefore yields
            // the existing child instead of failing on a duplicate name.
            return context.Child(actorName).Equals(ActorRefs.Nobody) ?
                context.ActorOf(context.DI().Props(typeof(T)), actorName) : context.Child(actorName);
        }

        public IActorRef CreateActor<T>(IActorContext context, string actorName)
        {
            // Same lookup-or-create as the overload above, for the other context type.
            return context.Child(actorName).Equals(ActorRefs.Nobody) ?
                context.ActorOf(context.DI().Props(typeof(T)), actorName) : context.Child(actorName);
        }
    }
}
