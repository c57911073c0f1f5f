using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXNEVAN.SSP.Common.Helpers;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXNEVAN.SSP.Tests
{
    /// <summary>
    /// The program started by its host (IXNEVAN.SSP.Host.exe, in a folder of its own) with blobstorage set to an Azurite
    /// blob service started here (azurite-blob, from npm).
    /// </summary>
    [Collection("program")]
    public class BlobStorageTests : IDisposable
    {
        private readonly Process _azurite;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, Azurite and
        /// host.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ssp-blob-" + Guid.NewGuid().ToString("N"));
        private readonly string _connectionString;
        private Process _host;
        private HttpClient _client;

        public BlobStorageTests()
        {
            var blobPort = ProgramFixture.FreePort();
            // With in-memory persistence the blobs last only as long as this process, so each test
            // starts with an empty store. The API version check is skipped so that the storage
            // client's requests are not refused.
            _azurite = Process.Start(new ProcessStartInfo("azurite-blob", "--blobHost 127.0.0.1 --blobPort " + blobPort + " --inMemoryPersistence --disableTelemetry --skipApiVersionCheck --loose --silent")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            });
            // Azurite's default account, with the endpoint on the port just chosen.
            _connectionString = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;BlobEndpoint=http://127.0.0.1:" + blobPort + "/devstoreaccount1;";

            // The host's folder: the program's files beside the host, with its settings for this run.
            Directory.CreateDirectory(_folder);
            // .config files are left out because StartHost writes the host's config itself.
            foreach (var file in Directory.GetFiles(AssemblyHelper.AssemblyDirectory).Where(f => !f.EndsWith(".config")))
            {
                File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
            }
            Directory.CreateDirectory(Path.Combine(_folder, "wwwroot"));
            // StartHost treats the host as up once index.html answers, so the file must be here.
            File.Copy(Path.Combine(AssemblyHelper.AssemblyDirectory, "wwwroot", "index.html"), Path.Combine(_folder, "wwwroot", "index.html"));
        }

        private async Task StartHost()
        {
            var port = ProgramFixture.FreePort();
            // The test runner's own config is the base. Single throws if one of the three keys is
            // missing or repeated.
            var config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            var settings = config.Root.Element("appSettings").Elements("add").ToList();
            settings.Single(x => (string)x.Attribute("key") == "Url").SetAttributeValue("value", "http://127.0.0.1:" + port + "/");
            settings.Single(x => (string)x.Attribute("key") == "blobstorage").SetAttributeValue("value", _connectionString);
            settings.Single(x => (string)x.Attribute("key") == "MailPolling").SetAttributeValue("value", "off");
            config.Save(Path.Combine(_folder, "IXNEVAN.SSP.Host.exe.config"));

            _host = Process.Start(new ProcessStartInfo("mono", "IXNEVAN.SSP.Host.exe") { WorkingDirectory = _folder, UseShellExecute = false, RedirectStandardOutput = true });
            // Output is redirected and read off so that the host never blocks on a full pipe.
            _host.OutputDataReceived += (sender, args) => { };
            _host.BeginOutputReadLine();
            _client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port + "/"), Timeout = TimeSpan.FromMinutes(2) };
            // GetAsync throws HttpRequestException until the host listens; that counts as not up
            // yet.
            await ProgramFixture.Eventually(async () =>
            {
                try
                {
                    return (await _client.GetAsync("index.html")).IsSuccessStatusCode;
                }
                catch (HttpRequestException)
                {
                    return false;
                }
            }, up => up, 120);
        }

        private void StopHost()
        {
            // Waiting for the exit frees the port and the files before a new start or the folder's
            // deletion.
            _host.Kill();
            _host.WaitForExit();
        }

        private string[] Blobs()
        {
            var container = CloudStorageAccount.Parse(_connectionString).CreateCloudBlobClient().GetContainerReference("ssp");
            // A flat listing gives every blob under every prefix. The cast assumes that all of
            // them are block blobs.
            return container.ListBlobs(null, true).Cast<CloudBlockBlob>().Select(b => b.Name).ToArray();
        }

        private async Task<long[]> Review()
        {
            var response = await _client.PostAsync("api/Ticket/GetReview", new StringContent("{\"Username\":\"u0009\",\"testMode\":0}", System.Text.Encoding.UTF8, "application/json"));
            // The answer is a JSON array whose elements each carry the ticket's "id".
            return JArray.Parse(await response.Content.ReadAsStringAsync()).Select(x => (long)x["id"]).ToArray();
        }

        [Fact]
        public async Task TheStoreKeepsTicketsAsBlobsThatLastArchiveAndDelete()
        {
            await StartHost();
            Assert.Equal("\"done\"", await _client.GetStringAsync("api/UserDetails/RunTest1/1"));
            Assert.Equal("\"done\"", await _client.GetStringAsync("api/UserDetails/RunTest1/2"));
            // The blobs are written after the calls answer, so the list is polled. A fresh store
            // numbers tickets and tasks from 1001, as the asserts expect.
            var blobs = await ProgramFixture.Eventually(() => Task.FromResult(Blobs()), b => b.Contains("ticket/1002/ticket.json"));
            Assert.Contains("ticket/1001/ticketData.json", blobs);
            Assert.Contains("task/1001/data.json", blobs);

            // A new start of the program reads them back from the blobs.
            StopHost();
            await StartHost();
            // Sorted, because only the ids are asserted, not their order.
            Assert.Equal(new long[] { 1001, 1002 }, (await Review()).OrderBy(x => x));
            Assert.Equal("djjdhdjhd", (string)JObject.Parse(await _client.GetStringAsync("api/Task/GetTask/1001"))["description"]);

            await _client.GetStringAsync("api/UserDetails/CharlesDelete/1001");
            // Archiving moves the ticket's blob under archive/ and takes the ticket out of the
            // review.
            blobs = await ProgramFixture.Eventually(() => Task.FromResult(Blobs()), b => b.Contains("archive/ticket/1001/ticket.json"));
            Assert.DoesNotContain("ticket/1001/ticket.json", blobs);
            Assert.Equal(new long[] { 1002 }, await Review());

            // The "clean" event deletes the ticket's logs, and with them (as in the file store) every blob of the ticket.
            await _client.PostAsync("api/Ticket/SendTicketEvent", new StringContent("{\"TicketId\":1002,\"TicketEvent\":\"clean\",\"Username\":\"u0009\"}", System.Text.Encoding.UTF8, "application/json"));
            await ProgramFixture.Eventually(() => Task.FromResult(Blobs()), b => !b.Any(x => x.StartsWith("ticket/1002/")));
        }

        [Fact]
        public async Task WhatTheBlobsDoNotHoldIsNotFound()
        {
            await StartHost();

            // A task that is not stored comes back as JSON null, while a missing ticket gives
            // status 500.
            Assert.Equal("null", await _client.GetStringAsync("api/Task/GetTask/4242"));
            var response = await _client.PostAsync("api/Ticket/GetTicket", new StringContent("{\"Username\":\"u0009\",\"id\":4242}", System.Text.Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Empty(await Review());
        }

        public void Dispose()
        {
            // A test that failed before StartHost has no host, and one that stopped it already
            // must not kill it again.
            if (_host != null && !_host.HasExited)
            {
                StopHost();
            }
            _azurite.Kill();
            _azurite.WaitForExit();
            // Deleted only after both processes have exited, since the host runs from this folder.
            Directory.Delete(_folder, true);
        }
    }
}
