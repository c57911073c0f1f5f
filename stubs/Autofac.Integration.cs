// Stand-in for Autofac.WebApi2, Autofac.Owin and Autofac.WebApi2.Owin (not served in a form that loads here):
// the members Startup and the bootstrappers call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using System.Web.Http.Hosting;
using Autofac;
using Autofac.Builder;
using Autofac.Features.Scanning;
using Autofac.Integration.WebApi;
using Microsoft.Owin;
using Owin;

namespace Autofac.Integration.WebApi
{
    public static class RegistrationExtensions
    {
        public static IRegistrationBuilder<object, ScanningActivatorData, DynamicRegistrationStyle> RegisterApiControllers(this ContainerBuilder builder, params Assembly[] controllerAssemblies)
        {
            return builder.RegisterAssemblyTypes(controllerAssemblies)
                .Where(t => typeof(IHttpController).IsAssignableFrom(t) && !t.IsAbstract && t.Name.EndsWith("Controller", StringComparison.Ordinal));
        }
    }

    /// <summary>Web API's resolver over an Autofac scope; each request scope is a child lifetime scope, disposed with it.</summary>
    public class AutofacWebApiDependencyResolver : IDependencyResolver
    {
        private readonly ILifetimeScope _scope;

        public AutofacWebApiDependencyResolver(ILifetimeScope scope)
        {
            _scope = scope;
        }

        public object GetService(Type serviceType)
        {
            return _scope.ResolveOptional(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            return ((IEnumerable<object>)_scope.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType))).ToList();
        }

        public IDependencyScope BeginScope()
        {
            return new AutofacWebApiDependencyResolver(_scope.BeginLifetimeScope("AutofacWebRequest"));
        }

        public void Dispose()
        {
            _scope.Dispose();
        }
    }
}

namespace Autofac.Integration.Owin
{
    public static class AutofacAppBuilderExtensions
    {
        public const string LifetimeScopeKey = "autofac:OwinLifetimeScope";

        /// <summary>Gives every request its own lifetime scope, in the OWIN environment.</summary>
        public static IAppBuilder UseAutofacMiddleware(this IAppBuilder app, ILifetimeScope container)
        {
            return app.Use(typeof(LifetimeScopeMiddleware), container);
        }

        private class LifetimeScopeMiddleware : OwinMiddleware
        {
            private readonly ILifetimeScope _container;

            public LifetimeScopeMiddleware(OwinMiddleware next, ILifetimeScope container) : base(next)
            {
                _container = container;
            }

            public override async Task Invoke(IOwinContext context)
            {
                using (var scope = _container.BeginLifetimeScope("AutofacWebRequest"))
                {
                    context.Environment[LifetimeScopeKey] = scope;
                    await Next.Invoke(context);
                }
            }
        }
    }
}

namespace Owin
{
    public static class AutofacWebApiAppBuilderExtensions
    {
        /// <summary>Web API resolves from the request's OWIN lifetime scope instead of one of its own.</summary>
        public static IAppBuilder UseAutofacWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            configuration.MessageHandlers.Insert(0, new DependencyScopeHandler());
            return app;
        }

        private class DependencyScopeHandler : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var scope = request.GetOwinContext()?.Get<ILifetimeScope>(Autofac.Integration.Owin.AutofacAppBuilderExtensions.LifetimeScopeKey);
                if (scope != null)
                {
                    // Not disposed by Web API: the OWIN middleware that began the scope ends it.
                    request.Properties[HttpPropertyKeys.DependencyScope] = new OwinScope(scope);
                }
                return base.SendAsync(request, cancellationToken);
            }
        }

        private class OwinScope : IDependencyScope
        {
            private readonly AutofacWebApiDependencyResolver _resolver;

            public OwinScope(ILifetimeScope scope)
            {
                _resolver = new AutofacWebApiDependencyResolver(scope);
            }

            public object GetService(Type serviceType) => _resolver.GetService(serviceType);

            public IEnumerable<object> GetServices(Type serviceType) => _resolver.GetServices(serviceType);

            public void Dispose()
            {
            }
        }
    }
}
