/*
 * Returns mail log entries from the injected IMailLogService as 200 responses: either one entry
 * selected by ticket and log id, or all entries for a ticket.
 */
using IXNEVAN.SSP.Module.SelfService.Services.Mail;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace IXNEVAN.SSP.Module.SelfService.Web.Controllers
{
    public class MailLogController : ApiController
    {
        private readonly IMailLogService _mailLogService;

        public MailLogController(IMailLogService mailLogService)
        {
            _mailLogService = mailLogService;
        }

        public HttpResponseMessage GetMailLog(long ticketId, int logId)
        {
            var logItem = _mailLogService.GetLogItem(ticketId, logId);
            return Request.CreateResponse(HttpStatusCode.OK, logItem);
        }

        public HttpResponseMessage GetByTicketId(long ticketId)
        {
            // The first argument is passed as null. Whatever the service returns is sent back
            // unchanged with status 200.
            var mailLogItems = _mailLogService.GetByTicketId(null, ticketId);
            return Request.CreateResponse(HttpStatusCode.OK, mailLogItems);
        }
    }
}
