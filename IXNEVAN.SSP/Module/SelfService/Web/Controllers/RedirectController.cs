/*
 * Answers requests on api/redirect/{ticketId}/{ticketEvent}, without requiring authentication,
 * with a 301 response whose Location is built from Settings.SelfServiceRedirectUrl.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;




namespace IXNEVAN.SSP.Module.SelfService.Web.Controllers
{

    public class RedirectController : System.Web.Http.ApiController
    {
        [System.Web.Http.AllowAnonymous]
        [System.Web.Http.Route("api/redirect/{ticketId}/{ticketEvent}")]
        public HttpResponseMessage Redirect(long ticketId, string ticketEvent)
        {

            var response = Request.CreateResponse(HttpStatusCode.MovedPermanently);
            // In the format string, {0} is replaced by ticketId and {1} by ticketEvent. The Uri
            // constructor throws if the result is not an absolute URI.
            response.Headers.Location = new Uri(string.Format(Settings.SelfServiceRedirectUrl, ticketId, ticketEvent));
            return response;
        }

    }
}
