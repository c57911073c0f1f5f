using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using IXNEVAN.SSP.Web;
using Owin;
using Xunit;

namespace IXNEVAN.SSP.Tests
{
    /// <summary>Starts the program as the host does: the real Startup on the app builder, served on a free 127.0.0.1 port.</summary>
    public class ProgramFixture : IDisposable
    {
        private readonly HttpListenerServer _server;

        public ProgramFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // A fresh store for every run: the program keeps its data under dbhome, relative to the working folder.
            var dbhome = ConfigurationManager.AppSettings["dbhome"];
            if (Directory.Exists(dbhome))
            {
                Directory.Delete(dbhome, true);
            }

            var appBuilder = new AppBuilder();
            new Startup().Configuration(appBuilder);
            _server = new HttpListenerServer(appBuilder.Build(), "http://127.0.0.1:" + port + "/");
            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:" + port + "/"), Timeout = TimeSpan.FromMinutes(2) };
        }

        public HttpClient Client { get; }

        public void Dispose()
        {
            _server.Dispose();
        }
    }

    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
