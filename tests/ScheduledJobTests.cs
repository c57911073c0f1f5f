using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.Event;
using Autofac;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Model.Models;
using IXNEVAN.SSP.Model.Requests;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.ExchangeMailManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXNEVAN.SSP.Tests
{
    [Collection("program")]
    public class ScheduledJobTests
    {
        private readonly ProgramFixture _program;

        public ScheduledJobTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Resolved from the program's container on every access.
        /// </summary>
        private static ActorSystem Actors => AutofacHelper.Container.Resolve<ActorSystem>();

        /// <summary>An answer in the inbox folder of the Exchange stand-in, then the polling tick's message.</summary>
        private static string Answer(string subject, string body)
        {
            var folder = System.Configuration.ConfigurationManager.AppSettings["ExchangeInboxFolder"];
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".eml");
            var message = new MimeKit.MimeMessage { Subject = subject, Body = new MimeKit.TextPart("plain") { Text = body } };
            message.From.Add(new MimeKit.MailboxAddress("Erik", "erik.employee@corp.example"));
            message.To.Add(new MimeKit.MailboxAddress("Self service", "selfservice.internal@corp.example"));
            message.WriteTo(file);
            // Told only after the file is written, so the poll can see it. The path must match the
            // actor's name.
            Actors.ActorSelection("/user/ActorScheduler_IMAPActor").Tell(new ReceiveMessagesCmd());
            return file;
        }

        private Task<JToken> Tasks(long ticketId)
        {
            return _program.Get("api/Task/GetByTicketId?ticketId=" + ticketId);
        }

        [Fact]
        public async Task AMailWithATaskCookieCompletesTheTaskAndTheWorkflowGoesOn()
        {
            // Saved in process, not over HTTP. Id.Value throws if the save returns no id.
            var ticketId = AutofacHelper.Container.Resolve<ITicketService>().SaveTicket(new JsonRequest
            {
                Document = JsonConvert.SerializeObject(new { Type = "onboarding", WorkflowGuid = "wf-onboarding", Username = "u0010", EventType = "" }),
                Entity = JsonConvert.SerializeObject(new { title = "Hugo", amount = 700 })
            }, new SharePointHeadersModel { Username = "u0010" }, "xxx").Id.Value;
            await _program.PostJson("api/Ticket/SendTicketEvent", new { TicketId = ticketId, TicketEvent = "run", Username = "u0010" });
            // Running the workflow first yields exactly one task.
            var sign = (long)(await ProgramFixture.Eventually(() => Tasks(ticketId), t => t.Any())).Single()["id"];

            var noCookie = Answer("Re: Sign", "Sak- 41 - registrerad");
            // The file disappearing shows the poll consumed the mail.
            await ProgramFixture.Eventually(() => Task.FromResult(File.Exists(noCookie)), gone => !gone);
            // A subject without a <Task>id</Task> cookie leaves the task at 10.
            Assert.Equal(10, (int)(await Tasks(ticketId)).Single()["status"]);

            // The cookie in the subject names the task, and "Sak- 42 - registrerad" in the body
            // becomes caseNumber "42".
            var answer = Answer("Re: Sign <Task>" + sign + "</Task>", "Sak- 42 - registrerad");

            // The workflow going on adds the second task.
            var tasks = await ProgramFixture.Eventually(() => Tasks(ticketId), t => t.Count() == 2);
            Assert.False(File.Exists(answer));
            Assert.Equal(100, (int)tasks.Single(t => (long)t["id"] == sign)["status"]);
            Assert.Equal("Approve", (string)tasks.Single(t => (long)t["id"] != sign)["title"]);
            var ticket = await _program.PostJson("api/Ticket/GetTicket", new { Username = "admin", id = ticketId });
            Assert.Equal("42", (string)JObject.Parse((string)ticket["json"])["caseNumber"]);

            var again = Answer("Re: Sign <Task>" + sign + "</Task>", "Sak- 43 - registrerad");
            await ProgramFixture.Eventually(() => Task.FromResult(File.Exists(again)), gone => !gone);
            // Gives any follow-up of the repeated answer time to land. Answering a completed task
            // must add no task.
            await Task.Delay(1000);
            Assert.Equal(2, (await Tasks(ticketId)).Count());
        }

        [Fact]
        public async Task TheWakeupTriggersTheSchedulesThatAreDue()
        {
            var inbox = Inbox.Create(Actors);
            // Subscribed before the wakeup, so the first UnhandledMessage is not missed.
            Actors.EventStream.Subscribe(inbox.Receiver, typeof(UnhandledMessage));
            // 2001 is due, 2002 is due but made inactive, and 2003 is due only in ten minutes.
            // Only 2001 may trigger.
            ActorSystemRefs.SchedulerActor.Tell(new ScheduleOnceCmd("tenant", DateTime.Now.AddSeconds(-1), "ticket", "2001", "reminder"));
            ActorSystemRefs.SchedulerActor.Tell(new ScheduleOnceCmd("tenant", DateTime.Now.AddSeconds(-1), "ticket", "2002", "reminder"));
            // These Tells reach the scheduler in the order sent, so the inactivation follows the
            // schedule it cancels.
            ActorSystemRefs.SchedulerActor.Tell(new InactiveScheduleOnceCmd("tenant", DateTime.Now, "ticket", "2002"));
            ActorSystemRefs.SchedulerActor.Tell(new ScheduleOnceCmd("tenant", DateTime.Now.AddMinutes(10), "ticket", "2003", "reminder"));

            Actors.ActorSelection("/user/ActorScheduler_WakeupSchedulerActor").Tell(new WakeupSchedulerCmd());

            // Only the first unhandled message is taken: 2001's reminder, which
            // ScheduleNotifyActor does not handle.
            var unhandled = (UnhandledMessage)await inbox.ReceiveAsync(TimeSpan.FromSeconds(30));
            Assert.Equal(2001, ((ReminderCommand)unhandled.Message).TaskId);
            Assert.Contains("ScheduleNotifyActor", unhandled.Recipient.Path.ToString());
            var triggered = new Func<string, Task<bool>>(async id =>
                (await ActorSystemRefs.ScheduleObjectActor.Ask<LoadScheduledObjectResponse>(new LoadScheduledObjectCmd("ticket", id), TimeSpan.FromSeconds(30))).Schedules.Single().Triggered);
            Assert.True(await triggered("2001"));
            Assert.False(await triggered("2002"));
            Assert.False(await triggered("2003"));
        }
    }
}
