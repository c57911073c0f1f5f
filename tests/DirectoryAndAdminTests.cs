using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager;
using Newtonsoft.Json.Linq;
using Xunit;
using DomainTicket = IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket;

namespace IXNEVAN.SSP.Tests
{
    /// <summary>
    /// Every class in the "program" collection shares one ProgramFixture, so one running program
    /// and one store; each test sees the data the others have left.
    /// </summary>
    [Collection("program")]
    public class DirectoryAndAdminTests
    {
        private readonly ProgramFixture _program;

        public DirectoryAndAdminTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>A ticket as the ticket manager stores it, that the admin may see.</summary>
        private static async Task<long> InsertTicket(string json)
        {
            var inserted = await ActorSystemRefs.TicketManager.Ask<InsertTicketResult>(new InsertTicketCmd(new DomainTicket { Json = json }), TimeSpan.FromSeconds(30));
            // Tell is not awaited, so the grant is only queued when this method returns.
            ActorSystemRefs.PermissionsManager.Tell(new AddPermissionCmd("admin", "ticket", inserted.Id, Permission.PermissionEnum.Write));
            return inserted.Id;
        }

        private async Task<JToken> Ticket(long id)
        {
            return await _program.PostJson("api/Ticket/GetTicket", new { Username = "admin", id });
        }

        private async Task<long[]> Review(string username)
        {
            return (await _program.PostJson("api/Ticket/GetReview", new { Username = username, testMode = 0 })).Select(x => (long)x["id"]).ToArray();
        }

        [Fact]
        public async Task UserProfilesComeWithTheirDirectoryGroupsAndManager()
        {
            var user = await _program.Get("api/UserDetails/GetUser/testuser1");
            Assert.Equal("Test", (string)user["firstName"]);
            Assert.Equal(new[] { "SP Selfservice HR", "testuser1" }, user["groups"].Select(g => (string)g));
            Assert.Equal(new[] { "testuser2" }, (await _program.Get("api/UserDetails/GetUser/testuser2"))["groups"].Select(g => (string)g));
            // Client is used directly because Get would throw on the 500. An unknown user makes
            // GetUser fail, while GetUserInfo below answers a default profile instead.
            Assert.Equal(HttpStatusCode.InternalServerError, (await _program.Client.GetAsync("api/UserDetails/GetUser/nobody")).StatusCode);

            var info = await _program.Get("api/UserDetails/GetUserInfo/u0009");
            Assert.Equal("Erik", (string)info["FirstName"]);
            Assert.Equal("u0010", (string)info["managerKey"]);
            Assert.Equal("Maria Manager", (string)info["managerStr"]);
            var unknown = await _program.Get("api/UserDetails/GetUserInfo/nobody");
            Assert.Equal("Dev User", (string)unknown["Name"]);
            // The default profile must not carry the admin group.
            Assert.DoesNotContain("admin", unknown["groups"].Select(g => (string)g));
            Assert.NotEmpty(await _program.Get("api/UserDetails/GetManagers/1"));

            Assert.Equal("u0009", (string)(await _program.Get("api/UserDetails/FindByEmail?email=erik.employee@corp.example"))["SamAccountName"]);
            Assert.Equal("maria.manager@corp.example", (string)(await _program.Get("api/UserDetails/FindByUsername?username=u0010"))["Email"]);
            Assert.Equal("u0009", (string)(await _program.Get("api/UserDetails/FindByDN?dn=CN=u0009,OU=Users,DC=corp,DC=example"))["SamAccountName"]);
            // The body is the JSON text null, which parses to a token of type Null. Only an empty
            // body makes Get return a C# null.
            Assert.Equal(JTokenType.Null, (await _program.Get("api/UserDetails/FindByUsername?username=nobody")).Type);
        }

        /// <summary>Sets an appSetting for the running program: in the configuration Mono's ConfigurationManager keeps (it has no refresh).</summary>
        private static void SetSetting(string key, string value)
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
            // Reads private fields by name. If the runtime lacks "configSystem" or "cfg", GetField
            // returns null and this throws.
            var system = typeof(ConfigurationManager).GetField("configSystem", flags).GetValue(null);
            var configuration = (System.Configuration.Configuration)system.GetType().GetField("cfg", flags).GetValue(system);
            // Settings[key] is null for a key the app config does not declare, so only existing
            // keys can be set.
            configuration.AppSettings.Settings[key].Value = value;
        }

        [Fact]
        public async Task WithoutLdapTheLookupsAnswerNothing()
        {
            // The setting is shared by the whole collection. The finally restores "true", which
            // the directory lookups in other tests rely on.
            SetSetting("UseLDAP", "false");
            try
            {
                Assert.Equal(JTokenType.Null, (await _program.Get("api/UserDetails/FindByEmail?email=erik.employee@corp.example")).Type);
                Assert.Equal(JTokenType.Null, (await _program.Get("api/UserDetails/FindByUsername?username=u0010")).Type);
                Assert.Equal("Dev User", (string)(await _program.Get("api/UserDetails/GetUserInfo/u0009"))["Name"]);
            }
            finally
            {
                SetSetting("UseLDAP", "true");
            }
        }

        [Fact]
        public async Task RepairOperationsGrantPermissionsAndFixTickets()
        {
            var managed = await InsertTicket("{\"manager\":{\"UserKey\":\"CORP\\\\u0010\"},\"localHr\":\"u0009\"}");
            var closedTicket = await InsertTicket("{}");

            Assert.Equal("done", (string)await _program.Get("api/UserDetails/FixSender/1"));
            // FixSender's effect lands asynchronously, so the ticket is polled.
            var ticket = await ProgramFixture.Eventually(() => Ticket(managed), t => (string)t["manager"] == "u0010");
            Assert.Equal("Maria Manager", (string)ticket["managerStr"]);
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/FixSender2/1"));

            // Checked both before and after FixLocalHR, so the review entry comes from the repair
            // and not from the insert.
            Assert.DoesNotContain(managed, await Review("u0009"));
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/FixLocalHR/1"));
            Assert.Contains(managed, await Review("u0009"));

            Assert.Equal("done", (string)await _program.Get("api/UserDetails/FindOpenTasks"));
            Assert.Contains(managed, await Review("u0010"));

            Assert.Equal("done", (string)await _program.Get("api/UserDetails/OpenTicket?ticketId=" + closedTicket + "&username=testuser2"));
            Assert.Contains(closedTicket, (await _program.PostJson("api/Ticket/GetDrafts", new { Username = "testuser2", testMode = 0 })).Select(x => (long)x["id"]));

            Assert.Equal("done", (string)await _program.Get("api/UserDetails/FixMAEN/1"));
            var tasks = await ActorSystemRefs.PermissionsManager.Ask<QueryPermissionsForUserResult>(new QueryPermissionsForUserCmd("task", new[] { "u0011" }), TimeSpan.FromSeconds(30));
            // Sorted before comparing, so the assertion does not depend on the order of the query
            // result.
            Assert.Equal(new long[] { 630, 639, 651, 691, 760, 764, 766, 856, 912 }, tasks.QueryResult.Select(x => x.Item1).OrderBy(x => x));

            // Removing a ticket's permissions (as deleting it does) clears the ticket's own record too.
            await ActorSystemRefs.PermissionsManager.Ask<RemovePermissionResult>(new RemovePermissionCmd("ticket", managed), TimeSpan.FromSeconds(30));
            Assert.Empty((await ActorSystemRefs.PermissionsManager.Ask<QueryPermissionsOnObjectResult>(new QueryPermissionsOnObjectCmd("ticket", managed), TimeSpan.FromSeconds(30))).QueryResult);
        }

        [Fact]
        public async Task DiagnosticsAnswerAsWritten()
        {
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/RunTest2/1"));
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/RunTest3/1"));
            // The body must be the JSON string "". An empty body would make Get return null, and
            // this would fail.
            Assert.Equal("", (string)await _program.Get("api/UserDetails/Blob"));
            Assert.Equal("data/", (string)await _program.Get("api/Indesign/GetTest2"));
            Assert.Equal("Intranet Express-04.indd", (string)(await _program.Get("api/Indesign/GetJobs")).Single()["templateFileName"]);
            Assert.Equal("ok", (string)await _program.PostJson("api/Indesign/JobDone", new { }));
            // Client is used directly because Get would throw on a non-success status.
            Assert.Equal(HttpStatusCode.Unauthorized, (await _program.Client.GetAsync("api/Admin/ClearLog")).StatusCode);

            Assert.Equal("done", (string)await _program.Get("api/UserDetails/SendEmailTest"));
            // With an account the mail goes to port 25, where nothing listens: the answer tells the account is set, not what it is.
            SetSetting("SmtpAddress", "127.0.0.1");
            SetSetting("SmtpUsername", "mailer");
            SetSetting("SmtpPassword", "s3cret");
            try
            {
                var failed = await _program.Get("api/UserDetails/SendEmailTest");
                Assert.Contains("SmtpException", (string)failed["error"]);
                Assert.Equal(new[] { "set", "set" }, new[] { (string)failed["u"], (string)failed["p"] });
            }
            finally
            {
                // Cleared so that later SendEmailTest calls go without an account again.
                SetSetting("SmtpAddress", "");
                SetSetting("SmtpUsername", "");
                SetSetting("SmtpPassword", "");
            }
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/TestInformIXNEVAN/1"));
            // The mail folder keeps mails from earlier tests, and only each file's first recipient
            // is read. So it is polled until the expected address shows up, and the rest is
            // checked with Contains.
            var to = await ProgramFixture.Eventually(() => Task.FromResult(Directory.GetFiles(ProgramFixture.MailFolder).Select(f => MimeKit.MimeMessage.Load(f).To.Mailboxes.First().Address).ToList()),
                m => m.Contains("support@vendor.example"));
            Assert.Contains("developer@mail.example", to);
            Assert.Contains("servicedesk@company.example", to);
        }
    }
}
