using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Http.ExceptionHandling;
using Autofac;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Exceptions;
using IXNEVAN.SSP.Common.Extensions;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Data;
using IXNEVAN.SSP.Web.AuthenticationFilters;
using IXNEVAN.SSP.Web.FileExtensionContentTypeProviders;
using IXNEVAN.SSP.Web.FileSystem;
using IXNEVAN.SSP.Web.Loggers;
using IXNEVAN.SSP.Web.Middlewares;
using Microsoft.Owin;
using Microsoft.Owin.Cors;
using Microsoft.Owin.Extensions;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;
using Microsoft.Owin.StaticFiles.ContentTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Owin;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Common.Logging;
using Akka.Actor;
using Akka.DI.Core;
using IXNEVAN.SSP.Data.Context;
using IXNEVAN.SSP.Data.Interfaces;
using IXNEVAN.SSP.Web.DelegatingHandlers;
using Akka.DI.AutoFac;

namespace IXNEVAN.SSP.Web
{
    public class Startup
    {
        /// <summary>
        /// Filled by MEF in the constructor from assemblies in AssemblyDirectory.
        /// </summary>
        [ImportMany(typeof(IActorInitializer))]
        private IEnumerable<IActorInitializer> Initializers { get; set; }

        [ImportMany(typeof(IBootstrapper))]
        private IEnumerable<IBootstrapper> Bootstrappers { get; set; }

        public Startup()
        {
            Logger.Info("Starting service...");
            Logger.Info("- Mode: RELEASE");
            Logger.Info("- API version: " + GetType().Assembly.GetName().Version);
            Logger.Info("- Bootstrapper discovery configured for folder " + AssemblyHelper.AssemblyDirectory);

            try
            {
                var catalog = new DirectoryCatalog(AssemblyHelper.AssemblyDirectory);
                var container = new CompositionContainer(catalog);

                // A type-load failure logs every loader exception, then rethrows so startup fails.
                container.ComposeParts(this);
            }
            catch (ReflectionTypeLoadException exception)
            {
                foreach (var error in exception.LoaderExceptions)
                {
                    Logger.Error("MEF LoaderException occured: ", error);
                }

                throw;
            }
        }

        private FileServerOptions GetFileServerOptions()
        {
            // FileRoot is a comma-separated list of folders relative to the assembly directory.
            // For example, "app,docs" gives two roots, searched in that order.
            var aggregatedPaths = IXNEVAN.SSP.Common.Settings.FileRoot.Split(',').Select(x => System.IO.Path.Combine(AssemblyHelper.AssemblyDirectory, x));

            // With browsing on, a folder without index.html returns a listing of its entries.
            var fileServerOptions = new FileServerOptions {EnableDirectoryBrowsing = true, FileSystem = new AggregateFileSystem(aggregatedPaths)};

            fileServerOptions.StaticFileOptions.ServeUnknownFileTypes = true;
            fileServerOptions.StaticFileOptions.ContentTypeProvider = new CustomContentTypeProvider();
            fileServerOptions.DefaultFilesOptions.DefaultFileNames = new[] { "index.html" };

            return fileServerOptions;
        }

        private HttpConfiguration GetHttpConfiguration()
        {
            var httpConfiguration = new HttpConfiguration();

            // Web API configuration and services
            httpConfiguration.SuppressDefaultHostAuthentication();

            // Web API routes
            httpConfiguration.MapHttpAttributeRoutes();

            // The action is part of the URL, so AdminController.Log answers at api/admin/log.
            httpConfiguration.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}/{id}", new { id = RouteParameter.Optional });

            // Log requests/responses
            httpConfiguration.MessageHandlers.Add(new LogRequestAndResponseHandler());

            // Remove XML formatter
            httpConfiguration.Formatters.Remove(httpConfiguration.Formatters.XmlFormatter);

            // Add authentication filter
            httpConfiguration.Filters.Add(new SharePointAuthenticationFilter());

            // Add exception logger
            httpConfiguration.Services.Add(typeof(IExceptionLogger), new WebApiExceptionLogger());

            var jsonSettings = httpConfiguration.Formatters.JsonFormatter.SerializerSettings;

            // Indented output, with camelCase names, so a Version property is written as
            // "version".
            jsonSettings.Formatting = Formatting.Indented;

            jsonSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();

            return httpConfiguration;
        }

		public void Configuration(IAppBuilder appBuilder)
        {
            var fileServerOptions = GetFileServerOptions();

            var httpConfiguration = GetHttpConfiguration();

            var containerBuilder = new ContainerBuilder();

            // Autofac's default lifetime gives a new SspDbContext per resolve.
            containerBuilder.Register<IDbContext>(c => new SspDbContext());

            containerBuilder.RegisterGeneric(typeof(EfRepository<>)).As(typeof(IRepository<>));

            var akkaSystem = ActorSystem.Create("SSP");

            containerBuilder.RegisterInstance(akkaSystem);

            // Higher Order runs first. In Autofac the last registration of a service wins, so
            // lower-Order bootstrappers override higher ones.
            foreach (var builder in Bootstrappers.OrderByDescending(x => x.Order))
            {
                Logger.Info("- Bootstrapper: " + builder.GetType().FullName);
                builder.RegisterDependencies(containerBuilder);
            }

            var container = containerBuilder.Build();

            // Static handle to the container for code that is not built by Autofac.
            AutofacHelper.Container = container;

            // Lets Akka create actors through the same container.
            var resolver = new AutoFacDependencyResolver(container, akkaSystem);

            var autofacResolver = new AutofacWebApiDependencyResolver(container);

            // Only CorsDomain origins are allowed, with any method and header. The same attribute
            // also feeds the OWIN CORS middleware below, so Web API and static files share one
            // policy.
            var corsAttribute = new EnableCorsAttribute(IXNEVAN.SSP.Common.Settings.CorsDomain, "*", "*");
            httpConfiguration.EnableCors(corsAttribute);
            httpConfiguration.DependencyResolver = autofacResolver;

            akkaSystem.AddDependencyResolver(resolver);

            // Order matters. Vary goes first so every response carries it, and CORS comes before
            // the file server so static files get CORS headers. The file server comes before Web
            // API, so a file at a path shadows an API route there.
            appBuilder.UseCrossDomainCaching();

            appBuilder.UseCors(new CorsOptions { PolicyProvider = new CorsPolicyProvider { PolicyResolver = request => corsAttribute.GetCorsPolicyAsync(null, CancellationToken.None) } });

            appBuilder.UseFileServer(fileServerOptions);

            appBuilder.UseAutofacMiddleware(container);

            appBuilder.UseAutofacWebApi(httpConfiguration);

            appBuilder.UseWebApi(httpConfiguration);

            // Under IIS integrated pipeline, the middleware registered above runs at the
            // MapHandler stage.
            appBuilder.UseStageMarker(PipelineStage.MapHandler);

            // Runs after the container is built, so initializers can resolve services; higher
            // Order runs first.
            foreach (var actorInitializer in Initializers.OrderByDescending(x => x.Order))
            {
                Logger.Info("- Actor initializer: " + actorInitializer.GetType().FullName);
                actorInitializer.RunAfterStartup(container.Resolve<IActorFactoryService>());
            }

            var owinContext = new OwinContext(appBuilder.Properties);

            var shutdownToken = owinContext.Get<CancellationToken>("host.OnAppDisposing");

            // A host that does not supply host.OnAppDisposing gives None, and shutdown logging is
            // skipped.
            if (!CancellationToken.None.Equals(shutdownToken))
            {
                shutdownToken.Register(() =>
                {
                    var shutdownReason = HostingEnvironment.ShutdownReason;
                    Logger.Warn("IIS Shutdown: " + shutdownReason);
                });
            }

            // Completes Web API setup, including attribute routes, now instead of on the first
            // request.
            httpConfiguration.EnsureInitialized();
        }
    }

    namespace Loggers
    {
        public class WebApiExceptionLogger : ExceptionLogger
        {
            public override void Log(ExceptionLoggerContext context)
            {
                // Include information about response thrown with ThrowResponse()
                if (context.ExceptionContext.Exception is HttpResponseException)
                {
                    // For a thrown response, each HttpError pair is logged as "Key: Value" plus a
                    // newline, for example "Message: Not found".
                    var responseException = (HttpResponseException) context.ExceptionContext.Exception;

                    var errorMessage = "(no message)";

                    var errorObjectContent = responseException.Response.Content as ObjectContent<HttpError>;
                    if (errorObjectContent != null)
                    {
                        var error = errorObjectContent.Value as HttpError;
                        if (error != null)
                        {
                            errorMessage = error.Aggregate("", (x, y) => $"{x}{y.Key}: {y.Value} {Environment.NewLine}");
                        }
                    }

                    Logger.Error($"HttpResponseException {responseException.Response.StatusCode}: {errorMessage}{Environment.NewLine}{responseException.StackTrace}", responseException);
                }
                else
                {
                    Logger.Error("Unhandled exception", context.ExceptionContext.Exception);
                }
            }
        }
    }

    namespace FileExtensionContentTypeProviders
    {
        public class CustomContentTypeProvider : FileExtensionContentTypeProvider
        {
            public CustomContentTypeProvider()
            {
                // These add to the base provider's mappings, so .nupkg is served as a zip and
                // .json as JSON.
                Mappings.Add(".nupkg", "application/zip");
                Mappings.Add(".json", "application/json");
            }
        }
    }    

    namespace DelegatingHandlers
    {
        /// <summary>
        /// Logs each request at Debug with method, URI, client IP, size and body. Responses are
        /// logged only when they are application/json, and then without the body.
        /// </summary>
        public class LogRequestAndResponseHandler : DelegatingHandler
        {
            protected override async System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> SendAsync(
                System.Net.Http.HttpRequestMessage request,
                System.Threading.CancellationToken cancellationToken)
            {
                // Reading the body buffers it, so the controller can still read it after logging.
                var requestBody = await request.Content.ReadAsStringAsync();

                var requestBodyBytes = await request.Content.ReadAsByteArrayAsync();

                Logger.Debug(request.Method + " " + request.RequestUri + " {" + request.GetClientIpAddress() + "} " + requestBodyBytes.Length + "B " + requestBody);

                return await base.SendAsync(request, cancellationToken)
                    .ContinueWith(task =>
                    {
                        if (task.Result.Content != null)
                        {
                            string responseBody = task.Result.Content.ReadAsStringAsync().Result;

                            var responseBodyBytes = task.Result.Content.ReadAsByteArrayAsync().Result;

                            if (task.Result.Content.Headers.ContentType != null && task.Result.Content.Headers.ContentType.MediaType == "application/json")
                            {
                                Logger.Debug(request.Method + " " + request.RequestUri + " {" + request.GetClientIpAddress() + "} " + task.Result.StatusCode.ToString().ToUpper() + " " + (int)task.Result.StatusCode + " " + task.Result.Content.Headers.ContentType.MediaType + " " + responseBodyBytes.Length + "B ");
                            }
                        }

                        return task.Result;
                    }, cancellationToken);
            }
        }
    }
}
