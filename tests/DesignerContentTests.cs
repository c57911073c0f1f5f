using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXNEVAN.SSP.Tests
{
    [Collection("program")]
    public class DesignerContentTests
    {
        private readonly ProgramFixture _program;

        public DesignerContentTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>Publishes (in the background, as the program does) and reads the script back until it holds the content.</summary>
        private async Task<JToken> PublishAndGet(string kind, string page, string query)
        {
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/Publish" + kind + "/" + page + "?tenantKey=xxx&t=1"));
            // The script is keyed by "x" plus the page name without dashes, so form-hire gives
            // xformhire. It is polled until it ends with ";", which an unpublished page's script
            // lacks.
            var script = await ProgramFixture.Eventually(() => _program.Client.GetStringAsync("api/UserDetails/Get" + kind + "/x" + page.Replace("-", "") + "?" + query + "=" + page), s => s.EndsWith(";"));
            var prefix = "window.x" + page.Replace("-", "") + " = ";
            Assert.StartsWith(prefix, script);
            Assert.EndsWith(";", script);
            // The JSON sits between the prefix and the final ";". For "window.xformhire = {...};"
            // this gives "{...}".
            return JToken.Parse(script.Substring(prefix.Length, script.Length - prefix.Length - 1));
        }

        [Fact]
        public async Task PublishedFormsAreServedWithTheirTabsGroupsAndFields()
        {
            var form = await PublishAndGet("Form", "form-hire", "form");

            Assert.Equal(new[] { "person", "contract" }, form["tabs"].Select(t => (string)t["id"]));
            Assert.Equal("Who starts<br/>and when", (string)form["tabs"][0]["description"]);
            var group = form["tabs"][0]["groups"].Single();
            Assert.Equal("twoColumn", (string)group["type"]);
            Assert.Equal(new[] { "firstName", "department", "start" }, group["fields"].Select(f => (string)f["id"]));
            // isRequired must be the string "true", because a JSON boolean cast to string reads
            // "True" and fails here.
            Assert.Equal("true", (string)group["fields"][0]["isRequired"]);
            Assert.True((bool)group["fields"][0]["defaultValue"]);
            Assert.Equal(new[] { "Sales", "IT" }, group["fields"][1]["items"].Select(i => (string)i["name"]));
            Assert.Equal("KUI-form-input", (string)group["fields"][2]["inputFieldClass"]);
            Assert.Null(group["fields"][0]["x"]);
            var hidden = form["tabs"][1]["groups"].Single()["fields"].Single();
            Assert.Equal("false", (string)hidden["isVisible"]);
            Assert.Equal("oneColumn", (string)form["tabs"][1]["groups"][0]["type"]);
        }

        [Fact]
        public async Task PublishedViewsAndDashboardsAreServed()
        {
            var view = await PublishAndGet("View", "view-tickets", "view");
            Assert.Equal(new[] { "title", "status", "manager" }, view["columns"].Select(c => (string)c["id"]));
            Assert.Equal("200", (string)view["columns"][0]["width"]);

            // The hire icon embeds the published form-hire, so that form must be published before
            // the dashboard.
            await PublishAndGet("Form", "form-hire", "form");
            var dashboard = await PublishAndGet("Dashboard", "dash-main", "dashboard");
            // Icons on one row (y 0 to 12) come in x order; an icon without properties is kept.
            Assert.Equal(new[] { null, "hire", "leave", "apply" }, dashboard.Select(x => (string)x["id"]));
            var icon = dashboard.Single(x => (string)x["id"] == "hire");
            Assert.Equal("hire", (string)icon["id"]);
            Assert.Equal("form-hire", (string)icon["formGuid"]);
            Assert.Equal("new_employee", (string)icon["form"]["type"]);
            Assert.Equal("person", (string)icon["form"]["tabs"][0]["id"]);
            // A view that was never published gives the prefix alone, with no JSON and no ";".
            Assert.Equal("window.xnone = ", await _program.Client.GetStringAsync("api/UserDetails/GetView/xnone?view=no-such-view"));
        }

        [Fact]
        public async Task APublishedProcessRunsWithoutADownload()
        {
            var pages = Path.Combine(AssemblyHelper.AssemblyDirectory, "pages");
            // The page exists only until the publish has fetched it. Once it is deleted, the run
            // can only use the copy that the publish stored.
            File.Copy(Path.Combine(pages, "wf-replay.json"), Path.Combine(pages, "wf-published.json"), true);
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/PublishProcess/wf-published?tenantKey=xxx&t=1"));
            // The publish answers "done" before it ends and gives no sign when it has ended, so a
            // fixed 2 s wait is assumed to be enough.
            await Task.Delay(2000);
            File.Delete(Path.Combine(pages, "wf-published.json"));

            var ticketId = WorkflowTests.SaveTicket("wf-published", new { title = "Ivar" });
            await _program.PostJson("api/Ticket/SendTicketEvent", new { TicketId = ticketId, TicketEvent = "run", Username = "u0010" });

            // The run counts as done once the ticket's mail log holds an entry whose properties
            // are "debug".
            await ProgramFixture.Eventually(() => _program.Get("api/MailLog/GetByTicketId?ticketId=" + ticketId), l => l.Any(x => x["properties"].ToString() == "debug"));
        }

        [Fact]
        public async Task AFailedPublishPublishesNothingAndTheProgramGoesOn()
        {
            // The designer has no such page; without a tenant the download throws in the publishing thread.
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/PublishProcess/no-such-page?tenantKey=xxx&t=1"));
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/PublishProcess/no-such-page?tenantKey=&t=1"));
            // Both publishes fail in the background, so the wait lets them end before the store is
            // checked.
            await Task.Delay(2000);

            var stored = await ActorSystemRefs.WorkflowManager.Ask<QueryWorkflowResult>(new QueryWorkflowCmd("no-such-page"), System.TimeSpan.FromSeconds(30));
            Assert.Equal(QueryWorkflowResult.StatusEnum.NotFound, stored.Status);
            // The program still answers requests after the failed publishes.
            Assert.Equal("window.xnone = ", await _program.Client.GetStringAsync("api/UserDetails/GetView/xnone?view=no-such-view"));
        }
    }
}
