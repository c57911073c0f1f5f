// Stand-in for Microsoft.AspNet.WebApi.Cors and Microsoft.AspNet.Cors (not served): EnableCorsAttribute, its CorsPolicy
// and HttpConfiguration.EnableCors, which add Access-Control-Allow-Origin (no credentials) to Web API answers for the origins the policy allows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Cors;
using System.Web.Http.Cors;

namespace System.Web.Cors
{
    public class CorsPolicy
    {
        public bool AllowAnyOrigin { get; set; }

        public IList<string> Origins { get; } = new List<string>();

        /// <summary>The Access-Control-Allow-Origin value for the origin, or null when the policy does not allow it.</summary>
        public string AllowedOrigin(string origin)
        {
            if (AllowAnyOrigin)
            {
                return "*";
            }
            return Origins.Contains(origin, StringComparer.OrdinalIgnoreCase) ? origin : null;
        }
    }
}

namespace System.Web.Http.Cors
{
    public class EnableCorsAttribute : Attribute
    {
        private readonly CorsPolicy _policy = new CorsPolicy();

        /// <summary>
        /// The headers and methods arguments are ignored here, unlike Web API, which puts them into
        /// the policy.
        /// </summary>
        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            if (string.IsNullOrEmpty(origins))
            {
                throw new ArgumentNullException(nameof(origins));
            }
            foreach (var origin in origins.Split(',').Select(x => x.Trim()))
            {
                if (origin == "*")
                {
                    _policy.AllowAnyOrigin = true;
                }
                else
                {
                    _policy.Origins.Add(origin);
                }
            }
        }

        public Task<CorsPolicy> GetCorsPolicyAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return Task.FromResult(_policy);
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

            /// <summary>
            /// Preflight OPTIONS requests get no Allow-Methods or Allow-Headers here, unlike Web
            /// API's handler.
            /// </summary>
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var response = await base.SendAsync(request, cancellationToken);
                var origin = request.Headers.Contains("Origin") ? request.Headers.GetValues("Origin").First() : null;
                var allowed = origin == null ? null : (await _policy.GetCorsPolicyAsync(request, cancellationToken)).AllowedOrigin(origin);
                if (allowed != null)
                {
                    response.Headers.Remove("Access-Control-Allow-Origin");
                    response.Headers.TryAddWithoutValidation("Access-Control-Allow-Origin", allowed);
                }
                return response;
            }
        }
    }
}
