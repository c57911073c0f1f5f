using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using IXNEVAN.SSP.Model.Models;

namespace IXNEVAN.SSP.Module.SelfService.Web.Controllers
{
    /// <summary>
    /// Web API controller that passes task requests to the injected task service and wraps each
    /// result in an HttpResponseMessage for the current request.
    /// </summary>
    public class TaskController : ApiController
    {
        private readonly ITaskService _taskService;

        /// <summary>
        /// The service comes from whatever builds controllers; it is not checked for null, so a
        /// null service only fails once an action calls it.
        /// </summary>
        public TaskController(ITaskService taskService)
        {
            _taskService = taskService;

        }

        /// <summary>
        /// Forwards the body's ticket id, task id and event with a fixed fourth argument; any
        /// exception, including a null body, becomes a 500 with no content, otherwise a 200.
        /// </summary>
        [HttpPost]
        public HttpResponseMessage SendTaskEvent([FromBody]Model.Requests.TaskEventRequest taskEventRequest)
        {
            try
            {
                var testString = "xxx";
                _taskService.SendTaskEvent(taskEventRequest.TicketId, taskEventRequest.TaskId, taskEventRequest.TaskEvent, testString);
                return Request.CreateResponse(HttpStatusCode.OK);
            }
            catch (Exception)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        public HttpResponseMessage GetTask(long id)
        {
            // There is no try/catch here, so service exceptions reach the Web API pipeline;
            // whatever the service returns, null included, is sent with 200.
            var task = _taskService.GetTask(id);
            return Request.CreateResponse(HttpStatusCode.OK, task);
        }


        public HttpResponseMessage GetByTicketId(long ticketId)
        {
            // These fixed header values go to the service alongside the ticket id in place of
            // values read from the request.
            var sharePointHeaders = new SharePointHeadersModel
            {
                Username = "admin",
                Email = "test.user@mail.example",
                Title = "fakeTitle"
            };

            var tasks = _taskService.GetByTicketId(sharePointHeaders, ticketId);
            return Request.CreateResponse(HttpStatusCode.OK, tasks);
        }

        public HttpResponseMessage GetTest(long ticketId)
        {
            // Builds a task from fixed field values, saves it through SaveTask and returns
            // SaveTask's result with 200.
            var task = new Model.Domain.Task();
            task.AssignedTo = "AssignedTo";
            task.Description = "Description";
            task.DueDate = new DateTime(2017, 1, 1);
            task.RowCreatedBy = "RowCreatedBy";
            task.RowCreatedDtUtc = DateTime.Now;
            task.RowUpdatedBy = "RowUpdatedBy";
            task.RowUpdatedDtUtc = DateTime.Now;
            task.StartDate = new DateTime(2018, 3, 4);
            task.Status = TaskStatusEnum.Open;
            task.TaskType = TaskTypeEnum.UserTask;
            task.TickeId = 1;
            task.Title = "title";

            var created = _taskService.SaveTask(task);


            return Request.CreateResponse(HttpStatusCode.OK, created);
        }


        //Brukes kun for å teste en service method
        public HttpResponseMessage GetTestAction()
        {
            // The service call's outcome is not inspected; the literal "OK" is returned whenever
            // it completes without throwing.
            _taskService.test();
            return Request.CreateResponse(HttpStatusCode.OK, "OK");
        }
    }
}
