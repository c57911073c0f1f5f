using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Web;
using Owin;
using Xunit;

namespace IXNEVAN.SSP.Tests
{
    /// <summary>Starts the program as the host does: the real Startup on the app builder, served on a free 127.0.0.1 port.</summary>
    public class ProgramFixture : IDisposable
    {
        private readonly HttpListenerServer _server;
        private readonly OutsideServices.WorkflowDesignerServer _designer;
        private readonly OutsideServices.MailPickupServer _mail;

        public ProgramFixture()
        {
            // The port is free when chosen but released before the server binds it.
            var port = FreePort();

            // A fresh store for every run: the program keeps its data under dbhome, relative to the working folder.
            var dbhome = ConfigurationManager.AppSettings["dbhome"];
            foreach (var folder in new[] { dbhome, MailFolder })
            {
                if (Directory.Exists(folder))
                {
                    // A recursive delete, so nothing from a previous run mixes into this one.
                    Directory.Delete(folder, true);
                }
            }

            // The account commands in MariaDB (MsgInOut.sql) start empty too.
            using (var connection = System.Data.Common.DbProviderFactories.GetFactory(ConfigurationManager.ConnectionStrings["SspDbContext"].ProviderName).CreateConnection())
            {
                connection.ConnectionString = ConfigurationManager.ConnectionStrings["SspDbContext"].ConnectionString;
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "delete from MsgIn; delete from MsgOut;";
                command.ExecuteNonQuery();
            }

            // The workflow designer stand-in, where the WorkflowServiceUrl setting points, serving the pages in pages/.
            _designer = new OutsideServices.WorkflowDesignerServer(ConfigurationManager.AppSettings["WorkflowServiceUrl"], Path.Combine(AssemblyHelper.AssemblyDirectory, "pages"));

            // The SMTP stand-in where <mailSettings> sends the mails: each one becomes an .eml file in mail/.
            _mail = new OutsideServices.MailPickupServer(2525, MailFolder);

            var appBuilder = new AppBuilder();
            // Startup configures the app builder before the server is created, so every route
            // exists on the first request.
            new Startup().Configuration(appBuilder);
            _server = new HttpListenerServer(appBuilder.Build(), "http://127.0.0.1:" + port + "/");
            // Redirects are not followed, so they show up as their own status.
            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:" + port + "/"), Timeout = TimeSpan.FromMinutes(2) };
        }

        public HttpClient Client { get; }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string MailFolder => Path.Combine(AssemblyHelper.AssemblyDirectory, "mail");

        /// <summary>GET, the answer as JSON (or null when the body is not JSON).</summary>
        public async Task<JToken> Get(string path)
        {
            // GetStringAsync throws on a non-success status.
            var body = await Client.GetStringAsync(path);
            return string.IsNullOrEmpty(body) ? null : JToken.Parse(body);
        }

        public async Task<HttpResponseMessage> Post(string path, object body)
        {
            return await Client.PostAsync(path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        }

        public async Task<JToken> PostJson(string path, object body)
        {
            var response = await Post(path, body);
            response.EnsureSuccessStatusCode();
            var answer = await response.Content.ReadAsStringAsync();
            return string.IsNullOrEmpty(answer) ? null : JToken.Parse(answer);
        }

        /// <summary>Asks again until the answer satisfies the condition (the actors work asynchronously), at most 30 s or as said.</summary>
        public static async Task<T> Eventually<T>(Func<Task<T>> ask, Func<T, bool> condition, int seconds = 30)
        {
            // There is always at least one ask. After the deadline the last answer is returned
            // even if it fails the condition, and callers assert on it.
            var deadline = DateTime.Now.AddSeconds(seconds);
            var answer = await ask();
            while (!condition(answer) && DateTime.Now < deadline)
            {
                // With 200 ms between asks, 30 s allows about 150 asks.
                await Task.Delay(200);
                answer = await ask();
            }
            return answer;
        }

        private Task<long[]> _demandes;

        /// <summary>
        /// Imports four demandes rows through UserDetails/ImportCharles (once): tickets "Pompe A", "Vanne B", "Tuyau C", "Joint D" of the import user.
        /// The first row is short and ends with a line break.
        /// </summary>
        public Task<long[]> ImportDemandes()
        {
            // The task is cached, not its result. Later callers get the same task, so a failed
            // import fails them all.
            return _demandes ?? (_demandes = ImportDemandesOnce());
        }

        private async Task<long[]> ImportDemandesOnce()
        {
            // On Linux "C:/temp" is a relative path under the working folder.
            Directory.CreateDirectory("C:/temp");
            // Fields are separated by ¤. The first row has 19 fields instead of 20 and ends with
            // \r\n.
            File.WriteAllText("C:/temp/marc_data3.txt",
                "1¤Pompe A¤achat¤2026-01-15¤2026-02-01¤Lyon¤Acme¤Pompe hydraulique¤no¤cdm¤af¤2026-01-20¤2026-01-25¤5¤motif¤1000¤Dr Martin¤10¤em\r\n¤" +
                "2¤Vanne B¤devis¤2026-02-10¤2026-03-01¤Paris¤Bolt SA¤Vanne¤no¤nf¤f¤2026-02-12¤2026-02-14¤2¤motif2¤2000¤Dr Durand¤20¤em2¤y¤" +
                "3¤Tuyau C¤plans¤2026-03-10¤2026-04-01¤Lyon¤Acme¤Tuyau¤no¤qs¤af¤2026-03-12¤2026-03-14¤2¤motif3¤3000¤Dr Martin¤30¤em3¤z¤" +
                "4¤Joint D¤achat¤2026-04-10¤2026-05-01¤Nantes¤Joints SARL¤Joint¤no¤cs¤af¤2026-04-12¤2026-04-14¤2¤motif4¤4000¤Dr Petit¤40¤em4¤w¤");
            Assert.Equal("done", (string)await Get("api/UserDetails/ImportCharles/1"));
            var drafts = await PostJson("api/Ticket/GetDrafts", new { Username = "nefabadmin6", testMode = 0 });
            // Single throws unless each title is in exactly one draft of the import user.
            return new[] { "Pompe A", "Vanne B", "Tuyau C", "Joint D" }.Select(title => (long)drafts.Single(x => ((string)x["json"]).Contains(title))["id"]).ToArray();
        }

        public void Dispose()
        {
            _server.Dispose();
            _designer.Dispose();
            _mail.Dispose();
        }
    }

    /// <summary>
    /// The name must match the [Collection("program")] attribute on the test classes.
    /// </summary>
    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
