/*
 * Publishes forms, views and dashboards in the background. Each Publish call starts its own thread
 * running a static Run method. That method builds a fresh service, resolves the tenant and a
 * token, POSTs for the page data and parses the returned array with a form, view or dashboard
 * parser. The resulting JSON goes to the workflow manager actor in an upsert command. Failures are
 * logged and swallowed, so callers never see an error.
 */
using System;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Configuration;
using IXNEVAN.SSP.Common.Logging;
using Newtonsoft.Json;
using MongoDB.Bson;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow;
using Newtonsoft.Json.Linq;
using System.Threading;
using MongoDB.Bson.Serialization.Serializers;
using System.IO;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using System.Net;
using System.Text;

namespace IXNEVAN.SSP.Module.SelfService.Services.Workflow
{
    public class WorkflowService2 : AbstractWorkflowService, IWorkflowService2
    {
        public WorkflowService2()
        {

        }

        #region Publish
        /// <summary>
        /// Returns as soon as the thread starts, so the caller gets no result or error and cannot
        /// tell when the upsert was sent.
        /// </summary>
        public void PublishView(string id, string tenantKey)
        {

            Thread publishProcessTread = new Thread(() => PublishViewRun(id, tenantKey));
            publishProcessTread.Start();

        }

        public void PublishDashboard(string id, string tenantKey)
        {

            Thread publishProcessTread = new Thread(() => PublishDashboardRun(id, tenantKey));
            publishProcessTread.Start();

        }

        /// <summary>
        /// Static so it can run on a bare thread without the caller's instance. A new
        /// WorkflowService2 is made per run, so concurrent publishes share no instance state.
        /// </summary>
        public static void PublishDashboardRun(string id, string tenantKey)
        {

            Logger.Info("PublishDashboard started, id:" + id + tenantKey);
            try
            {
                WorkflowService2 workflowService = new WorkflowService2();
                // Call Workflow Managment Publish
                string view = workflowService.DownloadDashboard(id, tenantKey);

                // Tell does not wait for a reply. If the download produced null (no token, empty
                // or non-OK response), the command is still sent with a null payload.
                ActorSystemRefs.WorkflowManager.Tell(new UpsertDashboardCmd(id, view));
            }
            catch (Exception ex)
            {
                // Catching here keeps an exception on the worker thread from ending the process.
                // The "ended" log below is written on success and on failure alike.
                Logger.Error("Error in PublishDashboardRun", ex);
            }
            Logger.Info("PublishDashboardRun ended, id:" + id + tenantKey);
        }

        public void PublishForm(string id, string tenantKey)
        {
            Thread publishProcessTread = new Thread(() => PublishFormRun(id, tenantKey));
            publishProcessTread.Start();

        }
        #endregion
        #region Run

        public static void PublishViewRun(string id, string tenantKey)
        {
            Logger.Info("PublishProcessRun started, id:" + id + tenantKey);
            try
            {
                WorkflowService2 workflowService = new WorkflowService2();
                // Call Workflow Managment Publish
                string view = workflowService.DownloadView(id, tenantKey);

                ActorSystemRefs.WorkflowManager.Tell(new UpsertViewCmd(id, view));
            }
            catch (Exception ex)
            {
                Logger.Error("Error in PublishViewRun", ex);
            }
            Logger.Info("PublishViewRun ended, id:" + id + tenantKey);
        }
        /// <summary>
        /// Same sequence as the view and dashboard runs, but with the form download and
        /// UpsertFormCmd.
        /// </summary>
        public static void PublishFormRun(string id, string tenantKey)
        {
            Logger.Info("PublishFormRun started, id:" + id + tenantKey);
            try
            {
                WorkflowService2 workflowService = new WorkflowService2();
                // Call Workflow Managment Publish
                string form = workflowService.DownloadForm(id, tenantKey);

                ActorSystemRefs.WorkflowManager.Tell(new UpsertFormCmd(id, form));
            }
            catch (Exception ex)
            {
                Logger.Error("Error in PublishFormRun", ex);
            }
            Logger.Info("PublishFormRun ended, id:" + id + tenantKey);
        }
        #endregion


        /// <summary>
        /// Looks up the tenant by key, then fetches and parses the page. Passing false leaves any
        /// "¤¤¤" markers in the output.
        /// </summary>
        private string DownloadForm(string pageGuid, string tenantKey)
        {
            TenantObject tenantObject = getTenantObject(tenantKey);

            string result = loadForm(getToken(tenantObject), tenantObject.tenantGuid, pageGuid, tenantObject.baseUrl, false);
            return result;
        }

        private string DownloadView(string pageGuid, string tenantKey)
        {
            TenantObject tenantObject = getTenantObject(tenantKey);

            string result = loadView(getToken(tenantObject), tenantObject.tenantGuid, pageGuid, tenantObject.baseUrl, false);
            return result;
        }

        private string DownloadDashboard(string pageGuid, string tenantKey)
        {
            TenantObject tenantObject = getTenantObject(tenantKey);

            string result = loadDashboard(getToken(tenantObject), tenantObject.tenantGuid, pageGuid, tenantObject.baseUrl, false);
            return result;
        }

        
        public WorkflowProcessModelWithParent LoadProcess(string documentType, string workflowGuid, string processGuid, string tenantKey)
        {
            return null;
        }

        public WorkflowProcessModelWithParent[] LoadNextProcess(string documentType, string workflowGuid, string tenantKey, string shapeGuid = null)
        {
            return null;
        }

        /// <summary>
        /// Returns null when the token is null or empty, because no request is made. It also
        /// returns null when the request throws, and when the response status is anything but 200
        /// OK. Otherwise it returns the raw response body.
        /// </summary>
        private string getPage(string pageGuid, string authToken, string tenantGuid, string baseUrl)
        {
            string arrayData = null;
            if (!String.IsNullOrEmpty(authToken))
            {
                Console.WriteLine("Retrieving page...");
                // The same pageGuid is sent under both "name" and "sp". The token travels in the
                // body rather than in a header.
                var obj = new BsonDocument { { "c", tenantGuid }, { "name", pageGuid }, { "sp", pageGuid }, { "eur", false }, { "fl", true }, { "pmToken", authToken }, { "getChildren", true } };
                byte[] postBytes = Encoding.UTF8.GetBytes(obj.ToString());
                // Plain concatenation, so baseUrl must end with "/". For example, a base ending in
                // "/" followed by "api/pagedata/GetPage" gives a valid path, while a base without
                // it merges the host path and "api".
                String url = baseUrl+ "api/pagedata/GetPage";
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf8;";
                // The length is the UTF-8 byte count, not the character count, so bodies with
                // non-ASCII characters still match the bytes written below.
                request.ContentLength = postBytes.Length;
                try
                {
                    Stream writeStream = request.GetRequestStream();
                    writeStream.Write(postBytes, 0, postBytes.Length);
                    writeStream.Close();
                    using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                    {
                        // HttpWebResponse throws a WebException for error statuses, and that
                        // exception lands in the catch. This check only filters other non-200
                        // success codes, such as 204, which leave arrayData null.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using (Stream responseStream = response.GetResponseStream())
                            {
                                using (StreamReader reader = new StreamReader(responseStream))
                                {
                                    arrayData = reader.ReadToEnd();

                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("getPage can not load process.", ex);
                    // Returning null here makes the load methods return null before parsing.
                    return null;
                }
            }
            return arrayData;
        }
        private string getPageId(string pageGuid)
        {
            if ("9823ead4-8521-43dc-ae0d-a86a5a7ef95e".Equals(pageGuid))
            {
                return "newEmployeeForm2";
            }
            if ("1a066c53-a8ff-432e-b007-112d66fa2e31".Equals(pageGuid))
            {
                return "terminateEmployeeForm2";
            }
            if ("b8c393ac-2699-4262-9abf-9ab3423c3ec2".Equals(pageGuid))
            {
                return "changePermissionsForm2";
            }
            
            return "test2323";
        }
        private string loadForm(string authToken, string tenantGuid, string pageGuid, string baseUrl, bool fixGlobalVariables)
        {
            FormParser fp = new FormParser();
            string arrayData = getPage(pageGuid, authToken, tenantGuid, baseUrl);
            // Guards against parsing when the request was skipped or failed.
            if (string.IsNullOrEmpty(arrayData)) return null;
            var serializer = new BsonArraySerializer();
            // MongoDB's JSON reader accepts extended JSON. BsonArraySerializer throws if the
            // top-level value is not an array, and that exception propagates up to the Run
            // method's catch.
            var reader = new MongoDB.Bson.IO.JsonReader(arrayData);
            var context = BsonDeserializationContext.CreateRoot(reader);
            var pageBundle = serializer.Deserialize(context);


            // The parser receives the whole page bundle, including children, because getPage
            // requests getChildren.
            ParserContext pc = new ParserContext("", pageBundle);
            JObject jo = fp.parse(pc);

            string json = jo.ToString();
            // Strips the marker together with its adjacent quote. For example, "\"¤¤¤x¤¤¤\""
            // becomes x, so a quoted placeholder turns into a bare token in the JSON text.
            if (fixGlobalVariables)
            {
                json = json.Replace("\"¤¤¤", "");
                json = json.Replace("¤¤¤\"", "");
            }
            return json;

        }

        private string loadDashboard(string authToken, string tenantGuid, string pageGuid, string baseUrl, bool fixGlobalVariables)
        {
            // Same pipeline as loadForm, but the dashboard parser yields a JArray instead of a
            // JObject.
            DashboardParser dp = new DashboardParser();
            string arrayData = getPage(pageGuid, authToken, tenantGuid, baseUrl);

            if (string.IsNullOrEmpty(arrayData)) return null;
            var serializer = new BsonArraySerializer();
            var reader = new MongoDB.Bson.IO.JsonReader(arrayData);
            var context = BsonDeserializationContext.CreateRoot(reader);
            var dashboardBundle = serializer.Deserialize(context);



            ParserContext pc = new ParserContext("", dashboardBundle);
            JArray jo = dp.parse(pc);
            
            string json = jo.ToString();
            // The same marker stripping as in loadForm, applied to the array text.
            if (fixGlobalVariables)
            {
                json = json.Replace("\"¤¤¤", "");
                json = json.Replace("¤¤¤\"", "");
            }
            return json;
        }

        /// <summary>
        /// Same pipeline as loadForm, with ViewParser producing the JObject.
        /// </summary>
        private string loadView(string authToken, string tenantGuid, string pageGuid, string baseUrl, bool fixGlobalVariables)
        {

            ViewParser vp = new ViewParser();

            string arrayData = getPage(pageGuid, authToken, tenantGuid, baseUrl);

            if (string.IsNullOrEmpty(arrayData)) return null;
            var serializer = new BsonArraySerializer();
            var reader = new MongoDB.Bson.IO.JsonReader(arrayData);
            var context = BsonDeserializationContext.CreateRoot(reader);
            var pageBundle = serializer.Deserialize(context);


            ParserContext pc = new ParserContext("", pageBundle);
            JObject jo = vp.parse(pc);

            // Serialized with JToken's default indented formatting, which is the string sent in
            // UpsertViewCmd.
            string json = jo.ToString();
            if (fixGlobalVariables)
            {
                json = json.Replace("\"¤¤¤", "");
                json = json.Replace("¤¤¤\"", "");
            }
            return json;

        }
    }



}
