/*
 * Exposes ticket operations over Web API. Each action builds a user model from the posted body, or
 * reads one from the incoming request, then calls the injected ticket, task or mail-log service
 * and wraps the result in an HTTP response. GetTicket is the only action with logic of its own: it
 * turns the ticket's open tasks into a DynamicButtons array. A config flag, read once per
 * controller instance, decides whether automated tasks also get buttons. DeleteTicketOld and
 * SendTicketEvent turn any exception into a bare 500, and the other actions let exceptions
 * propagate.
 */
using System.Collections.Generic;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;

namespace IXNEVAN.SSP.Module.SelfService.Web.Controllers
{
    using System;
    using System.Configuration;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Web.Http;

    using IXNEVAN.SSP.Common.Extensions;
    using IXNEVAN.SSP.Model.Models;
    using IXNEVAN.SSP.Model.Requests;
    using IXNEVAN.SSP.Module.SelfService.Model.Requests;
    using Services.Ticket;
    using Services.Task;
    using Services.Mail;

    public class TicketController : ApiController
    {
        private readonly ITicketService _ticketService;
        private readonly ITaskService _taskService;
        private readonly IMailLogService _mailLogService;
        /// <summary>
        /// When true, GetTicket also makes buttons for open automated tasks, not just user tasks
        /// and approvals.
        /// </summary>
        private bool allowCustomTaskButtons = false;


        public TicketController(ITicketService ticketService, ITaskService taskService, IMailLogService mailLogService)
        {
            // string.Equals is ordinal and case-sensitive, so only the exact value "true" turns
            // the flag on. "True", "1" or a missing key leaves it false.
            allowCustomTaskButtons = "true".Equals(ConfigurationManager.AppSettings["AllowCustomTaskButtons"]);
            _ticketService = ticketService;
            _taskService = taskService;
            _mailLogService = mailLogService;
        }

        [HttpDelete]
        public HttpResponseMessage DeleteTicketOld(long id)
        {
            try
            {
                // User info comes from the incoming request through GetSpRequestInfo, not from a
                // posted body as in the POST actions.
                this._ticketService.DeleteTicket(id, this.Request.GetSpRequestInfo());
                return Request.CreateResponse(HttpStatusCode.OK);
            }
            catch (Exception)
            {
                // The exception is discarded, so the caller gets only a 500 status with no body.
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        [HttpPost]
        public HttpResponseMessage SendTicketEvent([FromBody] Model.Requests.TicketEventRequest ticketEventRequest)
        {
            try
            {
                var guid = "xxx";
                var userInfo = GetUserInfo(ticketEventRequest);
                // Only the posted Username reaches the service as identity. The ticket id and
                // event name are passed through unchanged.
                this._ticketService.SendTicketEvent(userInfo, ticketEventRequest.TicketId, ticketEventRequest.TicketEvent, guid, 0L, null);
                return Request.CreateResponse(HttpStatusCode.OK);
            }
            catch (Exception)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        public HttpResponseMessage GetTicketExport(long id)
        {
            // Null goes in the first argument, where the other service calls take a user model.
            string ticket = _ticketService.GetTicketExport(null, id);

            HttpResponseMessage result = new HttpResponseMessage();

            // The body is labelled text/html but is offered as a download named export.txt through
            // the attachment disposition below.
            result.Content = new StringContent(ticket, Encoding.UTF8, "text/html");

            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = "export.txt"
            };
            result.StatusCode = HttpStatusCode.OK;
            return result;
        }

        /// <summary>
        /// Used by the list actions. It copies only Username from the request and fills Email and
        /// Title with fixed values, the same as the GetUserInfo overloads.
        /// </summary>
        public static SharePointHeadersModel GerUserInfo(JsonUserInfoRequest jsonRequest)
        {
            var userInfo = new SharePointHeadersModel()
            {
                Username = jsonRequest.Username,
                Email = "fake@fake.se",
                Title = "fakeTitle"
            };

            return userInfo;
        }

        /// <summary>
        /// The overloads for JsonRequest, TicketEventRequest and JsonIdRequest build identical
        /// models. Overload resolution picks one by the static type of the argument.
        /// </summary>
        public static SharePointHeadersModel GetUserInfo(JsonRequest jsonRequest)
        {
            var userInfo = new SharePointHeadersModel()
            {
                Username = jsonRequest.Username,
                Email = "fake@fake.se", 
                Title = "fakeTitle"
            };

            return userInfo;
        }

        public static SharePointHeadersModel GetUserInfo(Model.Requests.TicketEventRequest jsonRequest)
        {
            var userInfo = new SharePointHeadersModel()
            {
                Username = jsonRequest.Username,
                Email = "fake@fake.se",
                Title = "fakeTitle"
            };

            return userInfo;
        }


        public static SharePointHeadersModel GetUserInfo(JsonIdRequest jsonRequest)
        {
            var userInfo = new SharePointHeadersModel()
            {
                Username = jsonRequest.Username,
                Email = "fake@fake.se",
                Title = "fakeTitle"
            };

            return userInfo;
        }

        [HttpPost]
        public HttpResponseMessage GetTicket([FromBody] JsonIdRequest jsonRequest)
        {
            var userInfo = GetUserInfo(jsonRequest);
            Model.Domain.Ticket ticket = this._ticketService.GetTicket(userInfo, jsonRequest.id);
            var buttons = new List<object>();

            var tasks = _taskService.GetByTicketId(userInfo, jsonRequest.id);
            // Count is read before the loop, so GetByTicketId must return a list rather than null.
            if (tasks.Count > 0)
            {
                foreach (Model.Domain.Task task in tasks)
                {
                    // Only open tasks produce buttons. Tasks with any other status are skipped.
                    if (task.Status == TaskStatusEnum.Open)
                    {
                        if (task.TaskType == TaskTypeEnum.UserTask)
                        {
                            // A task with a null or empty EventName falls back to the closeTask
                            // event. Its validation flag and rules travel with the button so the
                            // client can check input before sending the event.
                            string eventName = String.IsNullOrEmpty(task.EventName) ? "closeTask" : task.EventName;
                            buttons.Add(new { id = "task_" + task.Id, value = task.Title, taskId = task.Id, @event = eventName, task.RequireValidation, validationRules = task.RulesAsArray() });
                        }
                        else if (task.TaskType == TaskTypeEnum.UserApproval)
                        {
                            // An approval task yields two buttons that share one task id, labelled
                            // with the task's Approve and Reject texts. For example, task 7 gives
                            // ids approve_7 and reject7, with events approve and reject.
                            buttons.Add(new { id = "approve_" + task.Id, value = task.Approve, taskId = task.Id, @event = "approve", task.RequireValidation });
                            buttons.Add(new { id = "reject" + task.Id, value = task.Reject, taskId = task.Id, @event = "reject", task.RequireValidation });
                        }
                        else if (task.TaskType == TaskTypeEnum.AutomatedTask && allowCustomTaskButtons)
                        {
                            // This branch is reached only when allowCustomTaskButtons is on. The
                            // button has the same shape as a user-task button, including the
                            // closeTask fallback.
                            string eventName = String.IsNullOrEmpty(task.EventName) ? "closeTask" : task.EventName;
                            buttons.Add(new { id = "task_" + task.Id, value = task.Title, taskId = task.Id, @event = eventName, task.RequireValidation, validationRules = task.RulesAsArray() });
                        }
                    }
                }
            }

            // This replaces whatever DynamicButtons the service set. With no open tasks it becomes
            // an empty array, not null.
            ticket.DynamicButtons = buttons.ToArray();
            return this.Request.CreateResponse(HttpStatusCode.OK, ticket);
        }

        [HttpPost]
        public HttpResponseMessage GetDrafts([FromBody] JsonUserInfoRequest jsonRequest)
        {
            var userInfo = GerUserInfo(jsonRequest);
            // testMode is passed to the service unchanged. The four actions below differ only in
            // which service query they run.
            var tickets = this._ticketService.GetDrafts(userInfo, jsonRequest.testMode);
            return this.Request.CreateResponse(HttpStatusCode.OK, tickets);
        }

        [HttpPost]
        public HttpResponseMessage GetSubmitted([FromBody] JsonUserInfoRequest jsonRequest)
        {
            var userInfo = GerUserInfo(jsonRequest);
            // Same flow as GetDrafts, but it runs the submitted-tickets query.
            var tickets = this._ticketService.GetSubmitted(userInfo, jsonRequest.testMode);
            return this.Request.CreateResponse(HttpStatusCode.OK, tickets);
        }

        [HttpPost]
        public HttpResponseMessage GetWaiting([FromBody] JsonUserInfoRequest jsonRequest)
        {
            var userInfo = GerUserInfo(jsonRequest);
            // Same flow as GetDrafts, but it runs the waiting-tickets query.
            var tickets = this._ticketService.GetWaiting(userInfo, jsonRequest.testMode);
            return this.Request.CreateResponse(HttpStatusCode.OK, tickets);
        }

        [HttpPost]
        public HttpResponseMessage GetReview([FromBody] JsonUserInfoRequest jsonRequest)
        {
            var userInfo = GerUserInfo(jsonRequest);
            // Same flow as GetDrafts, but it runs the review query.
            var tickets = this._ticketService.GetReview(userInfo, jsonRequest.testMode);
            return this.Request.CreateResponse(HttpStatusCode.OK, tickets);
        }

        [HttpPost]
        public HttpResponseMessage GetApprovals([FromBody] JsonUserInfoRequest jsonRequest)
        {
            var userInfo = GerUserInfo(jsonRequest);
            // Same flow as GetDrafts, but it runs the approvals query.
            var tickets = this._ticketService.GetApprovals(userInfo, jsonRequest.testMode);
            return this.Request.CreateResponse(HttpStatusCode.OK, tickets);
        }

        [HttpPost]
        public HttpResponseMessage ReplayProcess([FromBody] JsonReplayProcessRequest jsonRequest)
        {
            var guid = "xxx";
            // The log entry is found by ticket id and log id together. If no entry exists, or the
            // entry has no ProcessGuid, nothing is replayed.
            var logItem = _mailLogService.GetLogItem(jsonRequest.ticketId, jsonRequest.logId);
            if (logItem != null)
            {
                if (!String.IsNullOrEmpty(logItem.ProcessGuid))
                {
                    _ticketService.ReplayProcess(jsonRequest.ticketId, logItem.ProcessGuid, guid);
                }
            }

            // The action returns 200 with "done" whether or not a replay ran.
            return this.Request.CreateResponse(HttpStatusCode.OK, "done");
        }

        public HttpResponseMessage GetDelayedTasks([FromBody] JsonIdRequest jsonRequest)
        {
            // The posted body is never read. The action calls GetApprovals with user info taken
            // from the request and 1 in the testMode position, so it returns an approvals list.
            List<Model.Domain.Ticket> tickets = this._ticketService.GetApprovals(this.Request.GetSpRequestInfo(), 1);
            return this.Request.CreateResponse(HttpStatusCode.OK, tickets);
        }
    }
}
