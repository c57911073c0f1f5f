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
using Akka.Actor;
using System.Collections.Generic;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Activity;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager;
using IXNEVAN.SSP.Common;
using MsgIn = IXNEVAN.SSP.Module.SelfService.Model.Domain.MsgIn;
using MsgOut = IXNEVAN.SSP.Module.SelfService.Model.Domain.MsgOut;
using IXNEVAN.SSP.Module.SelfService.Services.MsgInOut;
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
        internal static long SaveTicket(string workflowGuid, object entity, string type = "onboarding")
        {
            var ticket = AutofacHelper.Container.Resolve<ITicketService>().SaveTicket(new JsonRequest
            {
                Username = "u0010",
                Document = JsonConvert.SerializeObject(new { Type = type, WorkflowGuid = workflowGuid, Username = "u0010", EventType = "" }),
                Entity = JsonConvert.SerializeObject(entity)
            }, new SharePointHeadersModel { Username = "u0010" }, "xxx");
            return ticket.Id.Value;
        }

        /// <summary>
        /// Reads every .eml file in the shared mail folder, including mails from other tests, so
        /// callers filter by subject.
        /// </summary>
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

            // The workflow runs after the request returns, so the results below are polled with
            // Eventually.
            await _program.PostJson("api/Ticket/SendTicketEvent", new { TicketId = ticketId, TicketEvent = "run", Username = "u0010" });

            var tasks = await ProgramFixture.Eventually(() => Tasks(ticketId), t => t.Any());
            // At this point exactly one task exists.
            var sign = tasks.Single();
            Assert.Equal("Sign", (string)sign["title"]);
            Assert.Equal("checked", (string)JObject.Parse((string)(await Ticket(ticketId))["json"])["stage"]);

            // The mail step: the mail (with the PDF its body announces), its log item, and read permission for the recipient.
            var mail = (await ProgramFixture.Eventually(() => Task.FromResult(Mails()), m => m.Any(x => x.Subject == "Ticket Anna"))).Single(x => x.Subject == "Ticket Anna");
            Assert.Equal("erik.employee@corp.example", mail.To.Mailboxes.Single().Address);
            Assert.Contains("Hej Anna.", mail.HtmlBody);
            Assert.Equal("Svar checklista.pdf", mail.Attachments.Single().ContentDisposition.FileName);
            var log = await ProgramFixture.Eventually(() => _program.Get("api/MailLog/GetByTicketId?ticketId=" + ticketId), l => l.Any(x => (string)x["category"] == "mail"));
            Assert.Contains(log, x => (string)x["category"] == "mail");
            Assert.Contains(ticketId, (await _program.PostJson("api/Ticket/GetReview", new { Username = "u0009", testMode = 0 })).Select(x => (long)x["id"]));

            // Closing Sign lets the workflow add Approve; Sign stays listed, so the count becomes
            // 2.
            await _program.PostJson("api/Task/SendTaskEvent", new { TicketId = ticketId, TaskId = (long)sign["id"], TaskEvent = "closeTask" });

            tasks = await ProgramFixture.Eventually(() => Tasks(ticketId), t => t.Count() == 2);
            var approve = tasks.Single(t => (string)t["title"] == "Approve");
            Assert.Equal(3, (int)approve["taskType"]);
            Assert.Equal(20, (int)(await Ticket(ticketId))["status"]);

            await _program.PostJson("api/Task/SendTaskEvent", new { TicketId = ticketId, TaskId = (long)approve["id"], TaskEvent = "approve" });

            // The "end" log item marks the end of the workflow run.
            log = await ProgramFixture.Eventually(() => _program.Get("api/MailLog/GetByTicketId?ticketId=" + ticketId), l => l.Any(x => x["properties"].ToString() == "end"));
            Assert.Contains(log, x => x["properties"].ToString() == "debug");
        }

        [Fact]
        public async Task AMailStepSendsEachOfItsAttachments()
        {
            // The files are uploaded before the run so that the mail step can find them. Ask waits
            // up to 30 s for each upload.
            foreach (var name in new[] { "one.txt", "two.txt" })
            {
                await ActorSystemRefs.FileManager.Ask<UpsertFileResult>(new UpsertFileCmd(name, "txt", new byte[] { 1 }, "https://portal.example/" + name), System.TimeSpan.FromSeconds(30));
            }

            await RunUntilTask("wf-attachments", new { title = "Ola" });

            var mail = (await ProgramFixture.Eventually(() => Task.FromResult(Mails()), m => m.Any(x => x.Subject == "Files Ola"))).Single(x => x.Subject == "Files Ola");
            // The attachments must keep the order one.txt, two.txt.
            Assert.Equal(new[] { "one.txt", "two.txt" }, mail.Attachments.Select(a => a.ContentDisposition.FileName));
        }

        private static IMsgInOutService MsgInOut => AutofacHelper.Container.Resolve<IMsgInOutService>();

        /// <summary>The ReadMsgIn tick: the message the scheduler sends every 60 s.</summary>
        private static void Tick()
        {
            // Tell does not wait for the actor, so callers tick again inside their polling loops.
            AutofacHelper.Container.Resolve<ActorSystem>().ActorSelection("/user/ActorScheduler_ReadMsgInActor").Tell(new ReadMsgInCommand());
        }

        /// <summary>
        /// Returns as soon as "run" is posted, without waiting for any step; callers poll for the
        /// task.
        /// </summary>
        private async Task<long> RunUntilTask(string page, object entity, string type = "onboarding")
        {
            var ticketId = SaveTicket(page, entity, type);
            await _program.PostJson("api/Ticket/SendTicketEvent", new { TicketId = ticketId, TicketEvent = "run", Username = "u0010" });
            return ticketId;
        }

        /// <summary>
        /// Shared entity for the account pages. The manager's UserKey carries a domain prefix, yet
        /// the MsgOut commands below expect "u0010" without it.
        /// </summary>
        private static readonly object Person = new
        {
            firstName = "Anna", lastName = "Berg", titleStr = "Engineer", companyStr = "Brisavik", company = 1, mainRole = 1, location = 1, typeOfEmployment = 1,
            locationStr = "Oslo", mobilePhone = "+47 555", roleStr = "Developer", email = "anna@partner.example", usernameKey = "anna.b", endDate = "2027-01-31",
            manager = new { UserKey = "CORP\\u0010" }
        };

        [Fact]
        public async Task CustomStepsWriteTheAccountCommandsToMsgOut()
        {
            var commands = new List<MsgOut>();
            // The pages run one after another, so commands holds the create-internal,
            // create-external and end-user results in that order.
            foreach (var page in new[] { "wf-MsgOutCreateInternalUser", "wf-MsgOutCreateExternalUser", "wf-MsgOutEndUser" })
            {
                var ticketId = await RunUntilTask(page, Person);
                var task = (await ProgramFixture.Eventually(() => Tasks(ticketId), t => t.Any())).Single();
                Assert.Equal(2, (int)task["taskType"]);
                var taskId = (int)task["id"];
                // MsgOut.TicketId holds the task id, not the ticket id.
                commands.Add((await ProgramFixture.Eventually(() => Task.FromResult(MsgInOut.getNewMsgOut()), m => m.Any(x => x.TicketId == taskId))).Single(x => x.TicketId == taskId));
            }

            Assert.Equal(new int?[] { 1, 4, 2 }, commands.Select(x => x.Cmd));
            // The end-user command carries an empty FirstName and Manager, but does carry UserName
            // and EndDate.
            Assert.Equal(new[] { "Anna", "Anna", "" }, commands.Select(x => x.FirstName));
            Assert.Equal(new[] { "u0010", "u0010", "" }, commands.Select(x => x.Manager));
            Assert.Equal("anna@partner.example", commands[1].ExternalEmail);
            Assert.Equal("anna.b", commands[2].UserName);
            // EndDate is a string; parsing and reformatting it compares only the date part.
            Assert.StartsWith("2027-01-31", System.DateTime.Parse(commands[2].EndDate).ToString("yyyy-MM-dd"));
        }

        [Fact]
        public async Task AnAnsweredAccountCommandGivesTheTicketItsAccountAndGoesOn()
        {
            var ticketId = await RunUntilTask("wf-MsgOutCreateInternalUser", Person);
            var taskId = (int)(await ProgramFixture.Eventually(() => Tasks(ticketId), t => t.Any())).Single()["id"];
            // Waits until the command exists before writing its answer.
            await ProgramFixture.Eventually(() => Task.FromResult(MsgInOut.GetUserCmdStatusByTicketId(taskId)), s => s != null);
            // MsgIn.TicketId is also the task id.
            var answer = MsgInOut.CreateMsgIn(new MsgIn { TicketId = taskId, UserName = "anna.berg", Email = "anna.berg@corp.example", Pwd = "s3cret", IntStatus = 2 });
            // An answer with no matching command; it too must leave the list of new MsgIn rows.
            var missing = MsgInOut.CreateMsgIn(new MsgIn { TicketId = 999999, UserName = "nobody", IntStatus = 2 });

            // Ticks on every poll, because a single tick may arrive before the answer can be
            // processed.
            var json = await ProgramFixture.Eventually(async () => { Tick(); return JObject.Parse((string)(await Ticket(ticketId))["json"]); }, j => j["username"] != null);

            Assert.Equal("anna.berg", (string)json["username"]);
            Assert.Equal("anna.berg@corp.example", (string)json["email"]);
            Assert.Equal("s3cret", (string)json["password"]);
            Assert.Equal(100, (int)(await Tasks(ticketId)).Single()["status"]);
            await ProgramFixture.Eventually(() => _program.Get("api/MailLog/GetByTicketId?ticketId=" + ticketId), l => l.Any(x => x["properties"].ToString() == "end"));
            await ProgramFixture.Eventually(async () => { Tick(); await Task.Delay(100); return MsgInOut.getNewMsgIn(); }, m => !m.Any(x => x.Id == missing));
            // The matched answer has left the list of new MsgIn rows as well.
            Assert.DoesNotContain(MsgInOut.getNewMsgIn(), x => x.Id == answer);

            Assert.Equal("done", (string)await _program.Get("api/UserDetails/RestartDalle/" + answer));
            // RestartDalle puts the answer back among the new rows, with IntStatus 2.
            Assert.Equal(2, MsgInOut.getNewMsgIn().Single(x => x.Id == answer).IntStatus);
        }

        [Fact]
        public async Task AnOpenEmploymentIdTaskGivesTheTicketAnEmployeeNumber()
        {
            var ticketId = await RunUntilTask("wf-EmploymentId", Person, "new_employee");
            await ProgramFixture.Eventually(() => Tasks(ticketId), t => t.Any());

            var json = await ProgramFixture.Eventually(async () => { Tick(); return JObject.Parse((string)(await Ticket(ticketId))["json"]); }, j => j["employmentNumber"] != null);

            Assert.Equal(10001, (int)json["employmentNumber"]);
            Assert.Equal(100, (int)(await ProgramFixture.Eventually(() => Tasks(ticketId), t => (int)t.Single()["status"] == 100)).Single()["status"]);
        }

        private async Task<JToken> Log(long ticketId)
        {
            return await _program.Get("api/MailLog/GetByTicketId?ticketId=" + ticketId);
        }

        [Fact]
        public async Task ConditionAndWaitEndTheWorkflowWhenNotMet()
        {
            var small = await RunUntilTask("wf-onboarding", new { title = "Bo", amount = 50 });
            var big = await RunUntilTask("wf-onboarding", new { title = "Al", amount = 5000 });
            var waiting = await RunUntilTask("wf-wait", new { title = "Cy" });

            var log = await ProgramFixture.Eventually(() => Log(small), l => l.Any(x => x["properties"] is JObject p && p["actor"]?.ToString() == "ConditionActor"));
            Assert.True((bool)log.Last(x => x["properties"] is JObject p && p["actor"]?.ToString() == "ConditionActor")["properties"]["result"]);
            log = await ProgramFixture.Eventually(() => Log(big), l => l.Any(x => x["properties"] is JObject p && p["actor"]?.ToString() == "ConditionActor"));
            Assert.True((bool)log.Last(x => x["properties"] is JObject p && p["actor"]?.ToString() == "ConditionActor")["properties"]["result"]);
            Assert.Equal("checked", (string)JObject.Parse((string)(await Ticket(small))["json"])["stage"]);
            // An absence can't be polled for, so this fixed wait lets any late steps run before
            // the empty checks.
            await Task.Delay(2000);
            Assert.Empty(await Tasks(small));
            Assert.Empty(await Tasks(big));
            // The wf-wait page must not reach its debug step.
            Assert.DoesNotContain(await Log(waiting), x => x["properties"].ToString() == "debug");
        }

        [Fact]
        public async Task ARejectedApprovalEndsTheWorkflow()
        {
            var ticketId = await RunUntilTask("wf-onboarding", new { title = "Dag", amount = 500 });
            var sign = (await ProgramFixture.Eventually(() => Tasks(ticketId), t => t.Any())).Single();
            await _program.PostJson("api/Task/SendTaskEvent", new { TicketId = ticketId, TaskId = (long)sign["id"], TaskEvent = "closeTask" });
            var approve = (await ProgramFixture.Eventually(() => Tasks(ticketId), t => t.Count() == 2)).Single(t => (string)t["title"] == "Approve");

            await _program.PostJson("api/Task/SendTaskEvent", new { TicketId = ticketId, TaskId = (long)approve["id"], TaskEvent = "reject" });

            // The "s08" log item marks that the reject path has run.
            await ProgramFixture.Eventually(() => Log(ticketId), l => l.Any(x => x["processGuid"].ToString() == "s08"));
            Assert.Equal(90, (int)(await Tasks(ticketId)).Single(t => (string)t["title"] == "Approve")["status"]);
            // Waits before checking that no debug step follows the reject.
            await Task.Delay(1000);
            Assert.DoesNotContain(await Log(ticketId), x => x["properties"].ToString() == "debug");
        }

        [Fact]
        public async Task TicketEventsSetTheStatusAndRunTheWorkflow()
        {
            // Saved without "run", so only the ticket events below start these workflows.
            var submitted = SaveTicket("wf-onboarding", new { title = "Ek", amount = 50 });
            var reviewed = SaveTicket("wf-onboarding", new { title = "Fa", amount = 50 });

            await _program.PostJson("api/Ticket/SendTicketEvent", new { TicketId = submitted, TicketEvent = "registration_done", Username = "u0010" });
            await _program.PostJson("api/Ticket/SendTicketEvent", new { TicketId = reviewed, TicketEvent = "hr_done", Username = "u0010" });

            var ticket = await ProgramFixture.Eventually(() => Ticket(submitted), t => JObject.Parse((string)t["json"])["stage"] != null);
            Assert.Equal(30, (int)ticket["status"]);
            ticket = await ProgramFixture.Eventually(() => Ticket(reviewed), t => JObject.Parse((string)t["json"])["stage"] != null);
            Assert.Equal(20, (int)ticket["status"]);
            // hr_done sets status 20 and makes u0010 the current owner.
            Assert.Equal("u0010", (string)ticket["currentOwner"]);

            // "clean" deletes the ticket's tasks: they are not found any more.
            var cleaned = await RunUntilTask("wf-onboarding", new { title = "Gro", amount = 500 });
            var sign = (await ProgramFixture.Eventually(() => Tasks(cleaned), t => t.Any())).Single();
            // Checking that the task exists before "clean" shows that the later null comes from
            // the clean.
            Assert.Equal("Sign", (string)(await _program.Get("api/Task/GetTask/" + sign["id"]))["title"]);
            await _program.PostJson("api/Ticket/SendTicketEvent", new { TicketId = cleaned, TicketEvent = "clean", Username = "u0010" });
            Assert.Equal(JTokenType.Null, (await ProgramFixture.Eventually(() => _program.Get("api/Task/GetTask/" + sign["id"]), t => t.Type == JTokenType.Null)).Type);
        }

        [Fact]
        public async Task RestartAndReplayRunTheStepsAgain()
        {
            var ticketId = await RunUntilTask("wf-replay", new { title = "Gun" });
            var debug = new System.Func<JToken, int>(l => l.Count(x => x["properties"].ToString() == "debug"));
            // wf-replay logs one debug and then "halt", and never reaches "end".
            var log = await ProgramFixture.Eventually(() => Log(ticketId), l => debug(l) == 1 && l.Any(x => x["properties"].ToString() == "halt"));
            Assert.DoesNotContain(log, x => x["properties"].ToString() == "end");

            // Replaying from the first debug item's log id runs that step again, so the debug
            // count becomes 2.
            await _program.PostJson("api/Ticket/ReplayProcess", new { ticketId, logId = (int)log.First(x => x["properties"].ToString() == "debug")["id"] });
            await ProgramFixture.Eventually(() => Log(ticketId), l => debug(l) == 2);
            // Restart with ticketEvent=run runs the steps once more, making the third debug item.
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/Restart?ticketId=" + ticketId + "&ticketEvent=run"));
            Assert.Equal(3, debug(await ProgramFixture.Eventually(() => Log(ticketId), l => debug(l) == 3)));
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/RestartTicket?ticketId=" + ticketId));
        }
    }
}
