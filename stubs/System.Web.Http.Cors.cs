// Stand-in for Microsoft.AspNet.WebApi.Cors (not served): EnableCorsAttribute and HttpConfiguration.EnableCors,
// which add Access-Control-Allow-Origin to Web API answers for the origins the attribute allows.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Cors;

namespace System.Web.Http.Cors
{
    public class EnableCorsAttribute : Attribute
    {
        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            if (string.IsNullOrEmpty(origins))
            {
                throw new ArgumentNullException(nameof(origins));
            }
            Origins = origins.Split(',').Select(x => x.Trim()).ToArray();
        }

        public string[] Origins { get; }

        public bool Allows(string origin)
        {
            return Origins.Contains("*") || Origins.Contains(origin, StringComparer.OrdinalIgnoreCase);
        }
    }
}

namespace System.Web.Http
{
    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration configuration, EnableCorsAttribute policy)
        {
            configuration.MessageHandlers.Add(new CorsMessageHandler(policy));
        }

        private class CorsMessageHandler : DelegatingHandler
        {
            private readonly EnableCorsAttribute _policy;

            public CorsMessageHandler(EnableCorsAttribute policy)
            {
                _policy = policy;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var response = await base.SendAsync(request, cancellationToken);
                var origin = request.Headers.Contains("Origin") ? request.Headers.GetValues("Origin").First() : null;
                if (origin != null && _policy.Allows(origin))
                {
                    response.Headers.Remove("Access-Control-Allow-Origin");
                    response.Headers.TryAddWithoutValidation("Access-Control-Allow-Origin", origin);
                }
                return response;
            }
        }
    }
}
