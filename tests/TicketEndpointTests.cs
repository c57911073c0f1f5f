using System.Linq;
using System.Net;
using System.Threading.Tasks;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using Autofac;
using Newtonsoft.Json.Linq;
using Xunit;
using DomainTask = IXNEVAN.SSP.Module.SelfService.Model.Domain.Task;

namespace IXNEVAN.SSP.Tests
{
    /// <summary>
    /// Classes in the "program" collection share one ProgramFixture, and xUnit runs them one after
    /// another, never in parallel with each other.
    /// </summary>
    [Collection("program")]
    public class TicketEndpointTests
    {
        private readonly ProgramFixture _program;

        public TicketEndpointTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Saves the task straight through ITaskService rather than over HTTP. Approve and Reject
        /// become the values of the approval buttons, as the GetTicket test checks with "Yes" and
        /// "No".
        /// </summary>
        private static long AddTask(long ticketId, string title, TaskTypeEnum type, string assignedTo = "u0009")
        {
            var task = AutofacHelper.Container.Resolve<ITaskService>().SaveTask(new DomainTask
            {
                TickeId = ticketId, Title = title, TaskType = type, Status = TaskStatusEnum.Open, AssignedTo = assignedTo, Approve = "Yes", Reject = "No"
            });
            // Id is nullable; .Value throws if SaveTask gave no id.
            return task.Id.Value;
        }

        /// <summary>
        /// Posts to a ticket list action and returns only the ids, in the order the list gives
        /// them.
        /// </summary>
        private async Task<long[]> Ids(string list, string username)
        {
            var tickets = await _program.PostJson("api/Ticket/" + list, new { Username = username, testMode = 0 });
            return tickets.Select(x => (long)x["id"]).ToArray();
        }

        [Fact]
        public async Task TicketListsFollowTheUsersPermissionsAndRoles()
        {
            var ids = await _program.ImportDemandes();

            // Superset means each list may hold only the first two imported tickets, and an empty
            // list also passes.
            var kept = ids.Take(2).ToHashSet();
            Assert.Superset(kept, (await Ids("GetDrafts", "nefabadmin6")).ToHashSet());
            Assert.Superset(kept, (await Ids("GetReview", "nefabadmin6")).ToHashSet());
            Assert.Superset(kept, (await Ids("GetApprovals", "nefabadmin6")).ToHashSet());
            // Intersecting with this import's ids leaves out tickets that other tests created.
            Assert.Empty((await Ids("GetSubmitted", "nefabadmin6")).Intersect(ids));
            Assert.Empty((await Ids("GetDrafts", "testuser1")).Intersect(ids));

            // testuser1 is in "SP Selfservice HR" (directory file); GetUser stores that role, and the group is granted the ticket.
            await _program.Client.GetAsync("api/UserDetails/GetUser/testuser1");
            // The group name goes in the username parameter, with its space escaped as %20.
            await _program.Get("api/UserDetails/AddPermission?username=SP%20Selfservice%20HR&ticketId=" + ids[0] + "&taskId=0");
            Assert.Contains(ids[0], await Ids("GetDrafts", "testuser1"));
            // Only the granted ticket is visible, not every imported one.
            Assert.DoesNotContain(ids[1], await Ids("GetDrafts", "testuser1"));

            AddTask(ids[1], "Check the price", TaskTypeEnum.UserTask, "u0010");
            // Assert.Equal compares sequences, so exactly ids[1] must remain after the intersect.
            Assert.Equal(new[] { ids[1] }, (await Ids("GetWaiting", "u0010")).Intersect(ids));
        }

        [Fact]
        public async Task GetTicketGivesButtonsForOpenTasksByType()
        {
            var ticketId = (await _program.ImportDemandes())[0];
            var userTask = AddTask(ticketId, "Fill in", TaskTypeEnum.UserTask);
            var approval = AddTask(ticketId, "Approve", TaskTypeEnum.UserApproval);
            var automated = AddTask(ticketId, "Provision", TaskTypeEnum.AutomatedTask);
            var closed = AddTask(ticketId, "Closed", TaskTypeEnum.UserTask);
            // This task is completed before the ticket is read, so it must yield no button.
            await _program.Get("api/UserDetails/CloseTask?taskId=" + closed);

            var ticket = await _program.PostJson("api/Ticket/GetTicket", new { Username = "u0009", id = ticketId });

            // Each button is flattened to "id:event:value" so that one string check covers all
            // three fields.
            var buttons = ticket["dynamicButtons"].Select(b => (string)b["id"] + ":" + (string)b["event"] + ":" + (string)b["value"]).ToList();
            Assert.Contains("task_" + userTask + ":closeTask:Fill in", buttons);
            Assert.Contains("approve_" + approval + ":approve:Yes", buttons);
            // The reject id has no underscore after "reject", unlike the other prefixes, and this
            // assertion expects that exact form.
            Assert.Contains("reject" + approval + ":reject:No", buttons);
            // Automated tasks get the same closeTask button as user tasks.
            Assert.Contains("task_" + automated + ":closeTask:Provision", buttons);
            Assert.DoesNotContain(buttons, b => b.StartsWith("task_" + closed + ":"));

            // Post keeps the raw response, because an unknown ticket answers 500 rather than JSON.
            var unknown = await _program.Post("api/Ticket/GetTicket", new { Username = "u0009", id = 999999 });
            Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
        }

        [Fact]
        public async Task TicketExportIsATextAttachmentOfTheTicketsFields()
        {
            var ticketId = (await _program.ImportDemandes())[0];

            var response = await _program.Client.GetAsync("api/Ticket/GetTicketExport/" + ticketId);

            Assert.Equal("export.txt", response.Content.Headers.ContentDisposition.FileName);
            // Splitting on '\n' and trimming '\r' accepts both line endings.
            var lines = (await response.Content.ReadAsStringAsync()).Split('\n').Select(x => x.TrimEnd('\r')).ToList();
            Assert.Contains("title=Pompe A", lines);
            Assert.Contains("supplier=Acme", lines);
            Assert.Contains("typeOfRequest=1", lines);
        }

        [Fact]
        public async Task CharlesDeleteRemovesTheTicketFromListsAndTable()
        {
            var ids = await _program.ImportDemandes();

            // Both delete actions are covered: one with the id in the path, one with the id in a
            // posted body.
            await _program.Get("api/UserDetails/CharlesDelete/" + ids[2]);
            await _program.PostJson("api/UserDetails/CharlesDelete2", new { Username = "nefabadmin6", id = ids[3] });
            // This fixed wait is all that separates the deletes from the reads; the asserts below
            // fail if deletion is still running.
            await Task.Delay(500);

            var drafts = await Ids("GetDrafts", "nefabadmin6");
            Assert.DoesNotContain(ids[2], drafts);
            Assert.DoesNotContain(ids[3], drafts);
            // ids[0] is the control: deleting two tickets must leave the others in place.
            Assert.Contains(ids[0], drafts);
            var rows = (await _program.Get("api/TabularData/LoadData?collectionName=demandes")).Select(x => (long)x["id"]).ToList();
            Assert.DoesNotContain(ids[2], rows);
            Assert.DoesNotContain(ids[3], rows);
            Assert.Contains(ids[0], rows);
        }

        [Fact]
        public async Task TaskEndpointsAnswerAndChangeTasks()
        {
            var ticketId = (await _program.ImportDemandes())[0];
            var taskId = AddTask(ticketId, "Sign", TaskTypeEnum.UserTask);
            // Fetches the task again on each call, so every assert reads its current status.
            var status = new System.Func<Task<int>>(async () => (int)(await _program.Get("api/Task/GetTask/" + taskId))["status"]);

            Assert.Equal("Sign", (string)(await _program.Get("api/Task/GetTask/" + taskId))["title"]);
            Assert.Contains(await _program.Get("api/Task/GetByTicketId?ticketId=" + ticketId), x => (long)x["id"] == taskId);
            await _program.Get("api/UserDetails/CloseTask?taskId=" + taskId);
            Assert.Equal((int)TaskStatusEnum.Completed, await status());
            Assert.Contains("taskDone['Sign'] = true;", (string)await _program.Get("api/UserDetails/GetTaskStatusTicket/" + ticketId));
            // Reopening sets the status back to Open after the close above.
            await _program.Get("api/UserDetails/OpenTask?taskId=" + taskId + "&username=u0010");
            Assert.Equal((int)TaskStatusEnum.Open, await status());
            // CloseAllOpenTasks closes the open tasks that the user "tradmin" may see.
            await _program.Get("api/UserDetails/AddPermission?username=tradmin&ticketId=" + ticketId + "&taskId=" + taskId);
            await _program.Get("api/UserDetails/CloseAllOpenTasks?ticketId=" + ticketId);
            Assert.Equal((int)TaskStatusEnum.Completed, await status());

            Assert.Equal("title", (string)(await _program.Get("api/Task/GetTest?ticketId=" + ticketId))["title"]);
            Assert.Equal("OK", (string)await _program.Get("api/Task/GetTestAction"));
            // An unknown task answers JSON null, while an unknown ticket in GetTicket answers 500.
            Assert.Equal(JTokenType.Null, (await _program.Get("api/Task/GetTask/999999")).Type);
        }

        [Fact]
        public async Task MailLogAnswersTheTicketsLogItems()
        {
            var ticketId = (await _program.ImportDemandes())[0];

            var items = await _program.Get("api/MailLog/GetByTicketId?ticketId=" + ticketId);

            // First throws unless the import wrote a "Ticket created or updated" log item.
            var created = items.First(x => (string)x["properties"]["message"] == "Ticket created or updated");
            var item = await _program.Get("api/MailLog/GetMailLog?ticketId=" + ticketId + "&logId=" + (int)created["id"]);
            Assert.Equal("Ticket created or updated", (string)item["properties"]["message"]);
            // An unknown log id answers JSON null.
            Assert.Equal(JTokenType.Null, (await _program.Get("api/MailLog/GetMailLog?ticketId=" + ticketId + "&logId=9999")).Type);
        }

        [Fact]
        public async Task RedirectAnswers301ToTheFilledUrl()
        {
            var response = await _program.Client.PostAsync("api/redirect/42/approve", new System.Net.Http.StringContent(""));

            Assert.Equal(HttpStatusCode.MovedPermanently, response.StatusCode);
            // The Location header is the fixed base plus "#/ticket/{id}/{action}", with id 42 and
            // action "approve" copied from the path.
            Assert.Equal("http://127.0.0.1:8080/#/ticket/42/approve", response.Headers.Location.ToString());
        }
    }
}
