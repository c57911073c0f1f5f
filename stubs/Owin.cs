// Stand-in for the OWIN host pieces (Owin.dll, Microsoft.Owin, Microsoft.Owin.Host.HttpListener, Microsoft.AspNet.WebApi.Owin),
// which no registry serves in a form that loads here. Only the members the project calls, plus the app builder and the
// HttpListener server that the host program uses to serve the pipeline that Startup.Configuration builds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Owin;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        IAppBuilder Use(object middleware, params object[] args);
    }

    public enum PipelineStage
    {
        MapHandler
    }

    public static class AppBuilderUseExtensions
    {
        public static IAppBuilder Use<T>(this IAppBuilder app, params object[] args)
        {
            return app.Use(typeof(T), args);
        }
    }

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            return app.Use(typeof(HttpMessageHandlerAdapter), configuration);
        }
    }

    /// <summary>Builds the middleware chain: each Use adds an OwinMiddleware type (built with the next one and the args).</summary>
    public class AppBuilder : IAppBuilder
    {
        private readonly List<Func<OwinMiddleware, OwinMiddleware>> _middlewares = new List<Func<OwinMiddleware, OwinMiddleware>>();

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public IAppBuilder Use(object middleware, params object[] args)
        {
            var type = (Type)middleware;
            _middlewares.Add(next => (OwinMiddleware)Activator.CreateInstance(type, new object[] { next }.Concat(args).ToArray()));
            return this;
        }

        public Func<IDictionary<string, object>, Task> Build()
        {
            OwinMiddleware first = new NotFoundMiddleware();
            for (var i = _middlewares.Count - 1; i >= 0; i--)
            {
                first = _middlewares[i](first);
            }
            return environment => first.Invoke(new OwinContext(environment));
        }

        private class NotFoundMiddleware : OwinMiddleware
        {
            public NotFoundMiddleware() : base(null)
            {
            }

            public override Task Invoke(IOwinContext context)
            {
                context.Response.StatusCode = 404;
                return Task.FromResult(0);
            }
        }
    }

    /// <summary>Serves an OWIN app function on a URL prefix with System.Net.HttpListener (buffered responses).</summary>
    public class HttpListenerServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<IDictionary<string, object>, Task> _app;

        public HttpListenerServer(Func<IDictionary<string, object>, Task> app, string url)
        {
            _app = app;
            _listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            _listener.Start();
            Task.Run(Listen);
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var _ = Task.Run(() => Serve(context));
            }
        }

        private async Task Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var requestHeaders = new HeaderDictionary();
            foreach (var key in request.Headers.AllKeys)
            {
                requestHeaders[key] = request.Headers.GetValues(key);
            }
            var onSendingHeaders = new List<Tuple<Action<object>, object>>();
            var body = new MemoryStream();
            var environment = new Dictionary<string, object>
            {
                ["owin.RequestMethod"] = request.HttpMethod,
                ["owin.RequestScheme"] = request.Url.Scheme,
                ["owin.RequestPathBase"] = "",
                ["owin.RequestPath"] = Uri.UnescapeDataString(request.Url.AbsolutePath),
                ["owin.RequestQueryString"] = request.Url.Query.TrimStart('?'),
                ["owin.RequestHeaders"] = requestHeaders,
                ["owin.RequestBody"] = request.InputStream,
                ["owin.ResponseHeaders"] = new HeaderDictionary(),
                ["owin.ResponseBody"] = body,
                ["server.RemoteIpAddress"] = request.RemoteEndPoint?.Address.ToString(),
                ["server.OnSendingHeaders"] = (Action<Action<object>, object>)((callback, state) => onSendingHeaders.Add(Tuple.Create(callback, state)))
            };
            var owinContext = new OwinContext(environment);
            try
            {
                await _app(environment);
            }
            catch (Exception)
            {
                owinContext.Response.StatusCode = 500;
            }
            try
            {
                for (var i = onSendingHeaders.Count - 1; i >= 0; i--)
                {
                    onSendingHeaders[i].Item1(onSendingHeaders[i].Item2);
                }
                response.StatusCode = owinContext.Response.StatusCode;
                foreach (var header in owinContext.Response.Headers)
                {
                    switch (header.Key.ToLowerInvariant())
                    {
                        case "content-length":
                        case "transfer-encoding":
                            break;
                        case "content-type":
                            response.ContentType = header.Value.FirstOrDefault();
                            break;
                        case "location":
                            response.RedirectLocation = header.Value.FirstOrDefault();
                            break;
                        default:
                            foreach (var value in header.Value)
                            {
                                response.AppendHeader(header.Key, value);
                            }
                            break;
                    }
                }
                response.ContentLength64 = body.Length;
                if (request.HttpMethod != "HEAD")
                {
                    body.Position = 0;
                    await body.CopyToAsync(response.OutputStream);
                }
            }
            finally
            {
                response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>Hands an OWIN request to Web API's HttpServer and writes its answer back; unmatched routes go on to the next middleware.</summary>
    public class HttpMessageHandlerAdapter : OwinMiddleware
    {
        private readonly HttpMessageInvoker _invoker;

        public HttpMessageHandlerAdapter(OwinMiddleware next, HttpConfiguration configuration) : base(next)
        {
            _invoker = new HttpMessageInvoker(new HttpServer(configuration), true);
        }

        public override async Task Invoke(IOwinContext context)
        {
            var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), context.Request.Uri)
            {
                Content = new StreamContent(context.Request.Body)
            };
            foreach (var header in context.Request.Headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            request.Properties["MS_OwinContext"] = context;

            var response = await _invoker.SendAsync(request, CancellationToken.None);

            if (response.StatusCode == HttpStatusCode.NotFound && request.Properties.ContainsKey("MS_NoRouteMatched"))
            {
                await Next.Invoke(context);
                return;
            }

            context.Response.StatusCode = (int)response.StatusCode;
            var headers = response.Headers.AsEnumerable();
            if (response.Content != null)
            {
                headers = headers.Concat(response.Content.Headers);
            }
            foreach (var header in headers)
            {
                context.Response.Headers[header.Key] = header.Value.ToArray();
            }
            if (response.Content != null)
            {
                await response.Content.CopyToAsync(context.Response.Body);
            }
        }
    }
}

namespace Microsoft.Owin
{
    public interface IHeaderDictionary : IDictionary<string, string[]>
    {
    }

    public class HeaderDictionary : Dictionary<string, string[]>, IHeaderDictionary
    {
        public HeaderDictionary() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    public abstract class OwinMiddleware
    {
        protected OwinMiddleware(OwinMiddleware next)
        {
            Next = next;
        }

        protected OwinMiddleware Next { get; set; }

        public abstract Task Invoke(IOwinContext context);
    }

    public interface IOwinContext
    {
        IDictionary<string, object> Environment { get; }

        IOwinRequest Request { get; }

        IOwinResponse Response { get; }

        T Get<T>(string key);
    }

    public interface IOwinRequest
    {
        string Method { get; }

        string Path { get; }

        Uri Uri { get; }

        IHeaderDictionary Headers { get; }

        Stream Body { get; }

        string RemoteIpAddress { get; }
    }

    public interface IOwinResponse
    {
        int StatusCode { get; set; }

        IHeaderDictionary Headers { get; }

        Stream Body { get; }

        void OnSendingHeaders(Action<object> callback, object state);
    }

    /// <summary>An OWIN context over an environment dictionary.</summary>
    public class OwinContext : IOwinContext
    {
        public OwinContext(IDictionary<string, object> environment)
        {
            Environment = environment;
            Request = new OwinRequest(environment);
            Response = new OwinResponse(environment);
        }

        public IDictionary<string, object> Environment { get; }

        public IOwinRequest Request { get; }

        public IOwinResponse Response { get; }

        public T Get<T>(string key)
        {
            object value;
            return Environment.TryGetValue(key, out value) ? (T)value : default(T);
        }
    }

    public class OwinRequest : IOwinRequest
    {
        private readonly IDictionary<string, object> _environment;

        public OwinRequest(IDictionary<string, object> environment)
        {
            _environment = environment;
        }

        public string Method => (string)_environment["owin.RequestMethod"];

        public string Path => (string)_environment["owin.RequestPath"];

        public IHeaderDictionary Headers => (IHeaderDictionary)_environment["owin.RequestHeaders"];

        public Stream Body => (Stream)_environment["owin.RequestBody"];

        public string RemoteIpAddress => (string)_environment["server.RemoteIpAddress"];

        public Uri Uri
        {
            get
            {
                var query = (string)_environment["owin.RequestQueryString"];
                var host = Headers.ContainsKey("Host") ? Headers["Host"][0] : "localhost";
                return new Uri((string)_environment["owin.RequestScheme"] + "://" + host + (string)_environment["owin.RequestPathBase"]
                    + Uri.EscapeUriString(Path) + (string.IsNullOrEmpty(query) ? "" : "?" + query));
            }
        }
    }

    public class OwinResponse : IOwinResponse
    {
        private readonly IDictionary<string, object> _environment;

        public OwinResponse(IDictionary<string, object> environment)
        {
            _environment = environment;
        }

        public int StatusCode
        {
            get { return _environment.TryGetValue("owin.ResponseStatusCode", out var code) ? (int)code : 200; }
            set { _environment["owin.ResponseStatusCode"] = value; }
        }

        public IHeaderDictionary Headers => (IHeaderDictionary)_environment["owin.ResponseHeaders"];

        public Stream Body => (Stream)_environment["owin.ResponseBody"];

        public void OnSendingHeaders(Action<object> callback, object state)
        {
            ((Action<Action<object>, object>)_environment["server.OnSendingHeaders"])(callback, state);
        }
    }
}

namespace Microsoft.Owin.Extensions
{
    using global::Owin;

    public static class IntegratedPipelineExtensions
    {
        /// <summary>Only IIS's integrated pipeline has stages; outside IIS this marks nothing.</summary>
        public static IAppBuilder UseStageMarker(this IAppBuilder app, PipelineStage stage)
        {
            return app;
        }
    }
}

namespace System.Net.Http
{
    using Microsoft.Owin;

    public static class OwinHttpRequestMessageExtensions
    {
        public static IOwinContext GetOwinContext(this HttpRequestMessage request)
        {
            object context;
            return request.Properties.TryGetValue("MS_OwinContext", out context) ? context as IOwinContext : null;
        }
    }
}

namespace System.Web.Http
{
    public static class OwinHttpConfigurationExtensions
    {
        /// <summary>The stand-in host sets no principal of its own, so there is no host authentication to suppress.</summary>
        public static void SuppressDefaultHostAuthentication(this HttpConfiguration configuration)
        {
        }
    }
}
