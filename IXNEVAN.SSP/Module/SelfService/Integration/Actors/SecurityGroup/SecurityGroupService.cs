/*
 * Fetches a page's security groups as JSON from a workflow web API, turns them into
 * SelfServiceSecurityGroup records and then appends six groups defined in code. The constructor
 * sets a default tenant and user, and replaces both from app settings only when both settings are
 * present. DownloadSecurityGroups fills in the tenant when the caller gives none, asks
 * getSecurityGroupData for the response text and maps it. SecurityGroupManagerActor wraps the
 * returned list, and a null return makes that actor answer NotFound.
 */
using IXNEVAN.SSP.Common.Logging;
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Configuration;

using Newtonsoft.Json;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.SecurityGroup
{
    public class SecurityGroupService
    {
        public string baseUrl { get; set; }
        public string userString { get; set; }
        public string tenantGuid { get; set; }

        private static SelfServiceSecurityGroup maconomy = new SelfServiceSecurityGroup
        {
            username1 = "mbxgroup01",
            username2 = "group01@mail.example",
            Users = new string[] { "U100001", "U100002", "U100003", "USER01", "U100004", "U100005", "U100006", "U100007", "U100008" }
        };

        private static SelfServiceSecurityGroup HRservice = new SelfServiceSecurityGroup
        {
            username1 = "mbxgroup02",
            username2 = "group02@mail.example",
            Users = new string[] { "U100009", "U100010", "U100011", "USER02", "U100012", "U100013", "U100014", "U100015", "U100016", "U100017", "U100018", "U100019", "U100020", "U100020", "U100021" }
        };

        private static SelfServiceSecurityGroup HRpartner = new SelfServiceSecurityGroup
        {
            username1 = "group03",
            username2 = "group03",
            Users = new string[] { "USER02", "U100012", "U100013", "U100014", "U100015", "U100016", "U100017", "U100018", "U100019", "U100022", "U100023", "U100024", "U100025", "user03", "U100020", "U100021" }
        };


        private static SelfServiceSecurityGroup GDresources = new SelfServiceSecurityGroup
        {
            username1 = "mbxgroup04",
            username2 = "group04@mail.example",
            Users = new string[] { "U100011", "U100026", "U100027", "U100028", "U100010", "U100009" }
        };
        private static SelfServiceSecurityGroup staffing = new SelfServiceSecurityGroup
        {
            username1 = "group05@mail.example",
            username2 = "group05",
            Users = new string[] { "U100029", "U100030", "U100031", "USER04" }
        };

        public static SelfServiceSecurityGroup it = new SelfServiceSecurityGroup
        {
            username1 = "mbxgroup06",
            username2 = "group06@mail.example",
            Users = new string[] { "USER05", "USER02" }
        };

        /// <summary>
        /// Fixed groups appended after every successful download, in this order; they are static,
        /// so every call and every service instance hands out the same objects.
        /// </summary>
        private static SelfServiceSecurityGroup[] static_groups = new[]
        { maconomy, GDresources, staffing, it, HRservice, HRpartner};


        public SecurityGroupService()
        {
            #region setup the application
            // These defaults stay only when the QuabeliaTenantGuid or QuabeliaUsername setting is
            // missing or empty.
            userString = "Brisavik\\admin1";
            tenantGuid = "00000000-0000-0000-0000-000000000000";

            var quabeliaConcern = ConfigurationManager.AppSettings["QuabeliaTenantGuid"];
            var quabeliaUser = ConfigurationManager.AppSettings["QuabeliaUsername"];

            // Both settings must be non-empty; if only one is set, neither default is replaced.
            if (!string.IsNullOrEmpty(quabeliaConcern) && !string.IsNullOrEmpty(quabeliaUser))
            {
                this.tenantGuid = quabeliaConcern;
                this.userString = quabeliaUser;
            }
            #endregion
        }

        /// <summary>
        /// Holds the most recent download; each call replaces it and returns this same list object.
        /// </summary>
        private List<SelfServiceSecurityGroup> list = null;
        public List<SelfServiceSecurityGroup> DownloadSecurityGroups(string tenantGuid, string pageGuid)
        {
            // An empty or null tenant from the command falls back to the one chosen in the
            // constructor.
            if (string.IsNullOrEmpty(tenantGuid))
            {
                tenantGuid = this.tenantGuid;
            }

            // The fixed non-empty token only makes getSecurityGroupData attempt the request.
            var groupsText = getSecurityGroupData(pageGuid, "token", tenantGuid);

            // No text comes back after a failed request or a non-OK status, and the null returned
            // here makes SecurityGroupManagerActor reply NotFound.
            if (string.IsNullOrEmpty(groupsText))
            {
                return null;
            }

            // Each downloaded group maps id to username1, email to username2 and its users' ids to
            // Users; a group whose users is null makes Select throw, which the manager actor turns
            // into an Error reply.
            list = JsonConvert.DeserializeObject<List<WorkflowGroup>>(groupsText).Select(g =>
            new SelfServiceSecurityGroup
            {
                username1 = g.id,
                username2 = g.email,
                Users = g.users.Select(i => i.id).ToArray()
            }).ToList();

            // Example: two downloaded groups give a list of eight, the downloaded ones first and
            // then the six fixed groups.
            list.AddRange(static_groups);

            return list;
        }

        private string getSecurityGroupData(string pageGuid, string authToken, string tenantGuid)
        {
            string data = null;
            if (!String.IsNullOrEmpty(authToken))
            {
                var uri = "https://workflow-api.example/api/v2/rest/workflows/getGroups?pageGuid=" + pageGuid + "&tenantGuid=" + tenantGuid;
                Logger.Info("Retrieving page...  " + uri);

                HttpWebRequest webRequest = WebRequest.Create(uri) as HttpWebRequest;
                webRequest.Method = "GET";
                webRequest.ContentType = "application/json; charset=utf8;";

                try
                {
                    // Only a 200 response is read, and any other status leaves data null;
                    // GetResponse also throws for error statuses, which the catch below handles.
                    using (HttpWebResponse response = webRequest.GetResponse() as HttpWebResponse)
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using (Stream s = response.GetResponseStream())
                            {
                                using (StreamReader sr = new StreamReader(s))
                                {
                                    data = sr.ReadToEnd();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged with the request address and become a null result instead
                    // of propagating.
                    Logger.Error("getPage can not load groups: " + uri, ex);
                    return null;
                }
            }
            return data;
        }
    }
}
