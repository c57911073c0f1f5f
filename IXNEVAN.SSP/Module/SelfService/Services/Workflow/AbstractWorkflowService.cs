/*
 * Builds per-tenant connection settings and requests an access token from a workflow service over
 * HTTP. A derived service calls getTenantObject with a token string to choose the test or
 * production settings, then passes the result to getToken. getToken posts the user, the tenant
 * identifier and a false dp flag as a JSON body to the api/tokens/GetToken endpoint and returns
 * the response text. The base URL comes from the WorkflowServiceUrl app setting when it is
 * present, otherwise from a fixed fallback.
 */
using IXNEVAN.SSP.Common.Logging;
using MongoDB.Bson;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace IXNEVAN.SSP.Module.SelfService.Services.Workflow
{
    public abstract class AbstractWorkflowService
    {
        /// <summary>
        /// Connection settings for one tenant. baseUrl must end with a slash, because getToken
        /// appends the endpoint path directly to it.
        /// </summary>
        protected class TenantObject
        {
            public string baseUrl { get; set; }
            public string userString { get; set; }
            public string tenantGuid { get; set; }
        }

        private String getUserString(String tenantKey)
        {
            return "Obnobex\\admin1";
        }

        private String getTenantGuid(String tenantKey)
        {
            return "PROD-TENANT-GUID";
        }

        private String getBaseUrl(String tenantKey)
        {
            return "http://workflow-prod.example/";
        }

        /// <summary>
        /// Only an exact, case-sensitive match with the one literal selects the test settings;
        /// every other value selects production. A null token throws, because Equals is called on
        /// it. Both branches read the same WorkflowServiceUrl setting, so when that setting is
        /// present the two tenants differ only in user and tenant identifier.
        /// </summary>
        protected TenantObject getTenantObject(String token)
        {
            if(token.Equals("83af90b313b6"))
            {
                return new TenantObject()
                {
                    baseUrl = ConfigurationManager.AppSettings["WorkflowServiceUrl"] ?? "http://workflow-test.example/",
                    userString = "Bralarix France\\admin1",
                    tenantGuid = "TEST-TENANT-GUID"
                };
            }
            else
                return new TenantObject()
            {
                baseUrl = ConfigurationManager.AppSettings["WorkflowServiceUrl"] ?? "http://workflow-prod.example/",
                userString = "Obnobex\\admin1",
                tenantGuid = "PROD-TENANT-GUID"
            };
        }

        protected String getToken(TenantObject tenantObject)
        {
            Boolean dp = false;
            // The path is joined without a separator, so a baseUrl lacking a trailing slash would
            // run the host straight into the api segment.
            String address = tenantObject.baseUrl + "api/tokens/GetToken";

            var bsonDoc = new BsonDocument();
            bsonDoc.Add("u", tenantObject.userString);
            bsonDoc.Add("c", tenantObject.tenantGuid);
            bsonDoc.Add("dp", dp);

            // BsonDocument.ToString renders the three fields as JSON-style text. ContentLength is
            // set from the UTF-8 byte count, not the string length, since non-ASCII characters in
            // the user string take more than one byte.
            var data = Encoding.UTF8.GetBytes(bsonDoc.ToString());

            var request = WebRequest.Create(address) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/json; charset=utf8;";
            request.ContentLength = data.Length;
            var result = "";

            try
            {

                using (var stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    // Closing the stream finishes the request body before GetResponse is called.
                    // The enclosing using then disposes it again, which streams allow.
                    stream.Close();

                    // HttpWebRequest throws WebException for error statuses, and the catch below
                    // handles that. A success status other than 200 leaves result as the empty
                    // string, which is then returned.
                    using (var response = request.GetResponse() as HttpWebResponse)
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using (var responseStream = response.GetResponseStream())
                            {
                                using (var sr = new StreamReader(responseStream))
                                {
                                    result = sr.ReadToEnd();
                                }
                            }
                        }
                    }
                }
                return result;

            }
            catch (Exception e)
            {
                // Any failure, from connecting through reading the body, is logged and turned into
                // a null return. Callers therefore get null for a failure but an empty string for
                // a non-200 success.
                Logger.Error("getPage can not getToken.", e);
            }

            return null;

        }


        protected String getTokenNotUsed(String tenantKey)
        {
            Boolean dp = false;
            String address = getBaseUrl(tenantKey) + "api/tokens/GetToken";

            var bsonDoc = new BsonDocument();
            bsonDoc.Add("u", getUserString(tenantKey));
            bsonDoc.Add("c", getTenantGuid(tenantKey));
            bsonDoc.Add("dp", dp);

            var data = Encoding.UTF8.GetBytes(bsonDoc.ToString());

            var request = WebRequest.Create(address) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/json; charset=utf8;";
            request.ContentLength = data.Length;
            var result = "";

            try
            {

                using (var stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    stream.Close();

                    using (var response = request.GetResponse() as HttpWebResponse)
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using (var responseStream = response.GetResponseStream())
                            {
                                using (var sr = new StreamReader(responseStream))
                                {
                                    result = sr.ReadToEnd();
                                }
                            }
                        }
                    }
                }
                return result;

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return result;

        }
    }

}
