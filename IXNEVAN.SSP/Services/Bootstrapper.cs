/*
 * Exported through MEF as an IBootstrapper; it registers nothing with the Autofac builder and
 * reports an Order of 9.
 */
using System.ComponentModel.Composition;
using Autofac;
using IXNEVAN.SSP.Common.Interfaces;

namespace IXNEVAN.SSP.Services
{
    [Export(typeof(IBootstrapper))]
    public class Bootstrapper : IBootstrapper
    {
        public void RegisterDependencies(ContainerBuilder builder)
        {
        }
        public int Order { get { return 9; } }
    }
}
