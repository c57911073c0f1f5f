using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Model.Models;
using IXNEVAN.SSP.Model.Requests;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXNEVAN.SSP.Tests
{
    [Collection("program")]
    public class WorkflowTests
    {
        private readonly ProgramFixture _program;

        public WorkflowTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>A ticket saved as the portal saves it: by ITicketService.SaveTicket, with the workflow page to run.</summary>
        private static long SaveTicket(string workflowGuid, object entity)
        {
            var ticket = AutofacHelper.Container.Resolve<ITicketService>().SaveTicket(new JsonRequest
            {
                Username = "u0010",
                Document = JsonConvert.SerializeObject(new { Type = "onboarding", WorkflowGuid = workflowGuid, Username = "u0010", EventType = "" }),
                Entity = JsonConvert.SerializeObject(entity)
            }, new SharePointHeadersModel { Username = "u0010" }, "xxx");
            return ticket.Id.Value;
        }

        private static MimeKit.MimeMessage[] Mails()
        {
            return Directory.GetFiles(ProgramFixture.MailFolder, "*.eml").Select(x => MimeKit.MimeMessage.Load(x)).ToArray();
        }

        private Task<JToken> Tasks(long ticketId)
        {
            return _program.Get("api/Task/GetByTicketId?ticketId=" + ticketId);
        }

        private Task<JToken> Ticket(long ticketId)
        {
            return _program.PostJson("api/Ticket/GetTicket", new { Username = "admin", id = ticketId });
        }

        [Fact]
        public async Task RunExecutesEachStepUntilTheTasksAreDone()
        {
            var ticketId = SaveTicket("wf-onboarding", new { title = "Anna", amount = 500 });

            await _program.PostJson("api/Ticket/SendTicketEvent", new { TicketId = ticketId, TicketEvent = "run", Username = "u0010" });

            var tasks = await ProgramFixture.Eventually(() => Tasks(ticketId), t => t.Any());
            var sign = tasks.Single();
            Assert.Equal("Sign", (string)sign["title"]);
            Assert.Equal("checked", (string)JObject.Parse((string)(await Ticket(ticketId))["json"])["stage"]);

            // The mail step: the mail (with the PDF its body announces), its log item, and read permission for the recipient.
            var mail = (await ProgramFixture.Eventually(() => Task.FromResult(Mails()), m => m.Any(x => x.Subject == "Ticket Anna"))).Single(x => x.Subject == "Ticket Anna");
            Assert.Equal("erik.employee@corp.example", mail.To.Mailboxes.Single().Address);
            Assert.Contains("Hej Anna.", mail.HtmlBody);
            Assert.Equal("Svar checklista.pdf", mail.Attachments.Single().ContentDisposition.FileName);
            var log = await _program.Get("api/MailLog/GetByTicketId?ticketId=" + ticketId);
            Assert.Contains(log, x => (string)x["category"] == "mail");
            Assert.Contains(ticketId, (await _program.PostJson("api/Ticket/GetReview", new { Username = "u0009", testMode = 0 })).Select(x => (long)x["id"]));

            await _program.PostJson("api/Task/SendTaskEvent", new { TicketId = ticketId, TaskId = (long)sign["id"], TaskEvent = "closeTask" });

            tasks = await ProgramFixture.Eventually(() => Tasks(ticketId), t => t.Count() == 2);
            var approve = tasks.Single(t => (string)t["title"] == "Approve");
            Assert.Equal(3, (int)approve["taskType"]);
            Assert.Equal(20, (int)(await Ticket(ticketId))["status"]);

            await _program.PostJson("api/Task/SendTaskEvent", new { TicketId = ticketId, TaskId = (long)approve["id"], TaskEvent = "approve" });

            log = await ProgramFixture.Eventually(() => _program.Get("api/MailLog/GetByTicketId?ticketId=" + ticketId), l => l.Any(x => x["properties"].ToString() == "end"));
            Assert.Contains(log, x => x["properties"].ToString() == "debug");
        }
    }
}
