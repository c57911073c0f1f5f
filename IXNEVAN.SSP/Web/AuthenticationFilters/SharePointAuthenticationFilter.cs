using IXNEVAN.SSP.Common.Exceptions;
using IXNEVAN.SSP.Common.Extensions;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Common.Logging;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.Results;

namespace IXNEVAN.SSP.Web.AuthenticationFilters
{
    public class SharePointAuthenticationFilter : IAuthenticationFilter
    {
        public bool AllowMultiple { get; private set; }

        public async Task AuthenticateAsync(HttpAuthenticationContext context,
            CancellationToken cancellationToken)
        {

            if (context.ActionContext.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any())
            {
                return;
            }

            try
            {
                var principal = new GenericPrincipal(new GenericIdentity("selfservice", "standard"), new string[] {"User" });

                context.Principal = principal;
            }
            catch (NotAuthorizedException)
            {
                var principal = new GenericPrincipal(new GenericIdentity("fakeUser", "standard"), new string[] { "User" });

                context.Principal = principal;
            }
        }

        public async Task ChallengeAsync(HttpAuthenticationChallengeContext context,
            CancellationToken cancellationToken)
        {
            var response = await context.Result.ExecuteAsync(cancellationToken);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                response.Content = new StringContent("401 UNAUTHORIZED");

                Logger.Debug(response.RequestMessage.Method + " " + response.RequestMessage.RequestUri + " {" + response.RequestMessage.GetClientIpAddress() + "} " + response.StatusCode.ToString().ToUpper() + " " + (int)response.StatusCode);
            }

            context.Result = new ResponseMessageResult(response);
        }
    }
}
