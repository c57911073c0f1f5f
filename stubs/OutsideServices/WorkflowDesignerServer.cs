// Stand-in for the workflow designer service that AbstractWorkflowService, WorkflowService and WorkflowService2 call
// (an outside HTTP API that cannot be had here). It answers the two calls they make:
//   POST api/tokens/GetToken  { "u": user, "c": tenant guid, "dp": false }       -> a token for that tenant
//   POST api/pagedata/GetPage { "c": tenant guid, "name": page guid, "pmToken" } -> the page <folder>/<page guid>.json
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace OutsideServices
{
    public class WorkflowDesignerServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;
        private readonly ConcurrentDictionary<string, string> _tenantByToken = new ConcurrentDictionary<string, string>();

        public WorkflowDesignerServer(string url, string folder)
        {
            _folder = folder;
            _listener.Prefixes.Add(url);
            _listener.Start();
            Task.Run(Listen);
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var status = 200;
            var answer = "";
            try
            {
                JObject body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = JObject.Parse(reader.ReadToEnd());
                }
                var path = context.Request.Url.AbsolutePath.TrimEnd('/');
                if (context.Request.HttpMethod == "POST" && path.EndsWith("/api/tokens/GetToken", StringComparison.OrdinalIgnoreCase))
                {
                    answer = Guid.NewGuid().ToString("N");
                    _tenantByToken[answer] = (string)body["c"];
                }
                else if (context.Request.HttpMethod == "POST" && path.EndsWith("/api/pagedata/GetPage", StringComparison.OrdinalIgnoreCase))
                {
                    string tenant;
                    var file = Path.Combine(_folder, Path.GetFileName((string)body["name"] ?? "") + ".json");
                    if (!_tenantByToken.TryGetValue((string)body["pmToken"] ?? "", out tenant) || tenant != (string)body["c"])
                    {
                        status = 401;
                    }
                    else if (!File.Exists(file))
                    {
                        status = 404;
                    }
                    else
                    {
                        answer = File.ReadAllText(file);
                    }
                }
                else
                {
                    status = 404;
                }
            }
            catch (Exception ex)
            {
                status = 400;
                answer = ex.Message;
            }
            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
