/*
 * Contract for adding registrations to an Autofac ContainerBuilder, exposing an integer Order.
 */
using Autofac;

namespace IXNEVAN.SSP.Common.Interfaces
{
    public interface IBootstrapper
    {
        void RegisterDependencies(ContainerBuilder builder);
        int Order { get; }
    }
}
