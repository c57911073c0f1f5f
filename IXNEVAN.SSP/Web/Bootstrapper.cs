using System.Web.Http;
using Autofac;
using Autofac.Integration.WebApi;
using IXNEVAN.SSP.Common.Interfaces;
using System.ComponentModel.Composition;

namespace IXNEVAN.SSP.Web
{
    [Export(typeof(IBootstrapper))]
    public class Bootstrapper : IBootstrapper
    {
        #region Implementation of IBootstrapper

        public void RegisterDependencies(ContainerBuilder builder)
        {
            builder.RegisterApiControllers(System.Reflection.Assembly.GetExecutingAssembly()).InstancePerLifetimeScope();
        }

        public int Order
        {
            get { return 10; }
        }

        #endregion
    }
}
