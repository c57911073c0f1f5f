using Microsoft.Owin;
using Owin;
using System.Threading.Tasks;

namespace IXNEVAN.SSP.Web.Middlewares
{
    public class CrossDomainCacheMiddleware : OwinMiddleware
    {
        public CrossDomainCacheMiddleware(OwinMiddleware next) : base(next)
        {

        }

        public override async Task Invoke(IOwinContext context)
        {
            var response = context.Response;

            // Vary: Origin is added to every response just before headers go out. Caches then keep
            // a separate copy per Origin, since CORS headers depend on it.
            response.OnSendingHeaders(state =>
            {
                ((OwinResponse) state).Headers.Add("Vary", new[] { "Origin" });
            }, response);
            await Next.Invoke(context);
        }
    }

    public static class CorsExtensions
    {
        public static IAppBuilder UseCrossDomainCaching(this IAppBuilder app)
        {
            app.Use<CrossDomainCacheMiddleware>();

            return app;
        }
    }
}
