// Stand-in for Akka.DI.Core and Akka.DI.AutoFac (not served): system.DI().Props(type) and context.DI().Props(type)
// give Props whose actors Autofac builds, through the resolver added with AddDependencyResolver.
using System;
using System.Runtime.CompilerServices;
using Akka.Actor;
using Akka.DI.Core;
using Autofac;

namespace Akka.DI.Core
{
    public interface IDependencyResolver
    {
        Props Create(Type actorType);
    }

    public class DIExtension
    {
        private readonly IDependencyResolver _resolver;

        public DIExtension(IDependencyResolver resolver)
        {
            _resolver = resolver;
        }

        public Props Props(Type actorType)
        {
            return _resolver.Create(actorType);
        }
    }

    public static class Extensions
    {
        private static readonly ConditionalWeakTable<ActorSystem, IDependencyResolver> Resolvers = new ConditionalWeakTable<ActorSystem, IDependencyResolver>();

        public static void AddDependencyResolver(this ActorSystem system, IDependencyResolver resolver)
        {
            Resolvers.Remove(system);
            Resolvers.Add(system, resolver);
        }

        public static DIExtension DI(this ActorSystem system)
        {
            IDependencyResolver resolver;
            if (!Resolvers.TryGetValue(system, out resolver))
            {
                throw new InvalidOperationException("No dependency resolver was added to actor system " + system.Name);
            }
            return new DIExtension(resolver);
        }

        public static DIExtension DI(this IActorContext context)
        {
            return context.System.DI();
        }
    }
}

namespace Akka.DI.AutoFac
{
    public class AutoFacDependencyResolver : IDependencyResolver
    {
        private readonly ILifetimeScope _container;

        public AutoFacDependencyResolver(ILifetimeScope container, ActorSystem system)
        {
            _container = container;
            system.AddDependencyResolver(this);
        }

        public Props Create(Type actorType)
        {
            return Props.CreateBy(new AutofacActorProducer(_container, actorType));
        }

        private class AutofacActorProducer : IIndirectActorProducer
        {
            private readonly ILifetimeScope _container;

            public AutofacActorProducer(ILifetimeScope container, Type actorType)
            {
                _container = container;
                ActorType = actorType;
            }

            public Type ActorType { get; }

            public ActorBase Produce()
            {
                return (ActorBase)_container.Resolve(ActorType);
            }

            public void Release(ActorBase actor)
            {
            }
        }
    }
}
