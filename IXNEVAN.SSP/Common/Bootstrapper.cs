/*
 * Registers the actor factory with Autofac, one instance per lifetime scope, and is exported
 * through MEF as an IBootstrapper with order 10.
 */
using Autofac;
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Common.Interfaces;

namespace IXNEVAN.SSP.Common
{
    [Export(typeof(IBootstrapper))]
    public class Bootstrapper : IBootstrapper
    {

        #region Implementation Of IBootstrapper

        public void RegisterDependencies(ContainerBuilder builder) {
            builder.RegisterType<ActorFactoryService>().As<IActorFactoryService>().InstancePerLifetimeScope();
        }

        public int Order { get { return 10; } }
        #endregion
    }
}
