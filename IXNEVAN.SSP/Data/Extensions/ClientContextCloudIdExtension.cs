 /*
  * Signs a SharePoint client context in through a web sign-in by replaying its HTML forms, then
  * attaches the resulting cookies to the requests the context sends. UseCloudIdAuthentication
  * hooks ExecutingWebRequest so each outgoing request calls PerformAuthentication. Under one
  * process-wide lock, that method returns a static cookie container while its FedAuth cookie for
  * the site is still valid. Otherwise it rebuilds the container in four hops: a GET to the
  * authenticate page, a fixed home-realm POST, then two POSTs of hidden fields that
  * GetFormDataFromHtmlString scrapes from each returned page. All hops share the container, so
  * cookies from one hop reach the next.
  */
 using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using IXNEVAN.SSP.Common.Configuration;
using IXNEVAN.SSP.Common.Logging;
using HtmlAgilityPack;
using Microsoft.SharePoint.Client;

namespace IXNEVAN.SSP.Data.Extensions {

    public static class ClientContextCloudIdExtension {

        /// <summary>
        /// Carries a scraped form's action URL and the body built from its hidden inputs.
        /// </summary>
        private struct FormInputData {
            public string FormUrlEncoded { set; get; }
            public string Action { set; get; }
        }
        /// <summary>
        /// Guards the shared cookie container, so concurrent requests from any context wait for a
        /// single sign-in instead of each replacing it.
        /// </summary>
        private static readonly object LockObject = new object();
        private const string CONST_USER_AGENT = "User-Agent: Mozilla/5.0 (Windows NT 6.3; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/47.0.2526.106 Safari/537.36";
        /// <summary>
        /// Static, so every hooked context in the process shares one sign-in; it starts empty, so
        /// the first request always authenticates.
        /// </summary>
        private static CookieContainer _cachedCookieContainer = new CookieContainer();

        public static ClientContext UseCloudIdAuthentication(this ClientContext clientContext, ICredentials credentials)
        {
            // The handler runs before each request the context executes, so the cache check, and a
            // full sign-in when needed, happen per request; the site URL is read from the context
            // at that moment.
            ICredentials credentialsClosure = credentials;
            
            // Add the event handler
            clientContext.ExecutingWebRequest += (sender, webRequestEventArgs) =>
                webRequestEventArgs.WebRequestExecutor.WebRequest.CookieContainer = PerformAuthentication(clientContext.Url, credentialsClosure);
            
            return clientContext;
        }

        private static CookieContainer PerformAuthentication(string sharePointUrl, ICredentials credentials) {

            try {

                lock (LockObject) {

                    // An empty container means no sign-in has completed since start-up or the last
                    // reset, so the cache check is skipped.
                    if(_cachedCookieContainer.Count > 0) {

                        /* We have a cached (successfully authenticated) instance.
                         * 
                         * So return this instance if it's still valid (that is, expires datetime is in the future). 
                         */

                        CookieCollection cookieCollection = _cachedCookieContainer.GetCookies(new Uri(sharePointUrl));
                        Cookie fedAuthCookie = cookieCollection["FedAuth"];

                        // A missing FedAuth cookie, one flagged expired, or one whose Expires is
                        // before local now discards the cache and falls through to a fresh
                        // sign-in.
                        if(fedAuthCookie == null || fedAuthCookie.Expired || fedAuthCookie.Expires < DateTime.Now) {
                            _cachedCookieContainer = new CookieContainer();

                            Logger.Debug("Session to CloudId has timed-out. Forcing re-authentication...");

                        } else {

                            // TTL not expired, return the cookie container
                            return _cachedCookieContainer;

                        }
                    }

                    // TTL has expired, create new instance of cookie container
                    _cachedCookieContainer = new CookieContainer();

                    // Auto-redirect follows the site's redirect chain, and only the final
                    // ResponseUri is used, as the target of the home-realm post; this reply's body
                    // is never read.
                    var preLoadingRequest = WebRequest.Create(sharePointUrl + @"/_layouts/15/Authenticate.aspx?Source=%2F") as HttpWebRequest;
                    preLoadingRequest.Method = "GET";
                    preLoadingRequest.ContentType = "text/xml; charset=utf-8";
                    preLoadingRequest.UserAgent = CONST_USER_AGENT;
                    preLoadingRequest.Credentials = credentials;
                    preLoadingRequest.AllowAutoRedirect = true;
                    preLoadingRequest.CookieContainer = _cachedCookieContainer;
                    preLoadingRequest.KeepAlive = false;
                    var prewebResponse = preLoadingRequest.GetResponse() as HttpWebResponse;


                    #region POST home realm e-mail

                    var cloudTrustRequest = WebRequest.Create(prewebResponse.ResponseUri) as HttpWebRequest;
                    cloudTrustRequest.Method = "POST";
                    cloudTrustRequest.ContentType = "application/x-www-form-urlencoded";
                    cloudTrustRequest.Credentials = credentials;
                    cloudTrustRequest.UserAgent = CONST_USER_AGENT;
                    cloudTrustRequest.AllowAutoRedirect = true;
                    cloudTrustRequest.CookieContainer = _cachedCookieContainer;

                    // A fixed literal form body picks the home realm; it does not come from the
                    // supplied credentials.
                    byte[] cloudTrustRequestBufferBytes = Encoding.UTF8.GetBytes("Email=%40corp.example&HomeRealmByEmail=Next");
                    using (Stream stream = cloudTrustRequest.GetRequestStream()) {
                        stream.Write(cloudTrustRequestBufferBytes, 0, cloudTrustRequestBufferBytes.Length);
                    }

                    var cloudTrustResponse = cloudTrustRequest.GetResponse() as HttpWebResponse;
                    string cloudTrustResult = "";
                    using (Stream stream = cloudTrustResponse.GetResponseStream()) {
                        using (StreamReader reader = new StreamReader(stream)) {
                            cloudTrustResult = reader.ReadToEnd();
                        }
                    }

                    #endregion

                    #region Extract fields

                    // The reply to the home-realm post must hold a form; its action and hidden
                    // fields become the next request.
                    var formInput = GetFormDataFromHtmlString(cloudTrustResult);

                    #endregion

                    #region POST token to CloudId
                    HttpWebRequest remoteLoginRequest = WebRequest.Create(formInput.Action) as HttpWebRequest;
                    remoteLoginRequest.Method = "POST";
                    remoteLoginRequest.ContentType = "application/x-www-form-urlencoded";
                    remoteLoginRequest.UserAgent = CONST_USER_AGENT;
                    remoteLoginRequest.AllowAutoRedirect = true;
                    remoteLoginRequest.CookieContainer = _cachedCookieContainer;
                    remoteLoginRequest.Referer = cloudTrustResponse.ResponseUri.ToString();

                    // Angi data som skal sendes.
                    
                    using (Stream stream = remoteLoginRequest.GetRequestStream()) {
                        byte[] buffer = Encoding.UTF8.GetBytes(formInput.FormUrlEncoded);
                        stream.Write(buffer, 0, buffer.Length);
                    }

                    var remoteLoginResponse = remoteLoginRequest.GetResponse() as HttpWebResponse;
                    #endregion

                    #region Get second token

                    string reloginResult = "";
                    using(Stream stream = remoteLoginResponse.GetResponseStream()) {
                        using(StreamReader reader = new StreamReader(stream)) {
                            reloginResult = reader.ReadToEnd();
                        }
                    }

                    // The reply to the first token post carries a second form, scraped the same
                    // way.
                    var loginInput = GetFormDataFromHtmlString(reloginResult);

                    #endregion

                    #region POST token to CloudId
                    HttpWebRequest secondRemoteLoginRequest = WebRequest.Create(loginInput.Action) as HttpWebRequest;
                    secondRemoteLoginRequest.Method = "POST";
                    secondRemoteLoginRequest.ContentType = "application/x-www-form-urlencoded";
                    secondRemoteLoginRequest.UserAgent = CONST_USER_AGENT;
                    // Redirects are off so secondResponse is this post's own reply, and its
                    // Cookies include the FedAuth cookie set here, which the log line reads.
                    secondRemoteLoginRequest.AllowAutoRedirect = false;
                    secondRemoteLoginRequest.CookieContainer = _cachedCookieContainer;
                    secondRemoteLoginRequest.Referer = remoteLoginResponse.ResponseUri.ToString();

                    // Angi data som skal sendes.

                    using(Stream stream = secondRemoteLoginRequest.GetRequestStream()) {
                        byte[] buffer = Encoding.UTF8.GetBytes(loginInput.FormUrlEncoded);
                        stream.Write(buffer, 0, buffer.Length);
                    }

                    var secondResponse = secondRemoteLoginRequest.GetResponse() as HttpWebResponse;

                    #endregion

                    // If the final reply sets no FedAuth cookie, the indexer returns null and
                    // reading Expires throws into the catch below; the partly filled container
                    // stays assigned, and the next call signs in again because it finds no
                    // FedAuth.
                    Logger.Debug("Successfully authenticatied to CloudId. Session active until: " + secondResponse.Cookies["FedAuth"].Expires);
                    return _cachedCookieContainer;

                }
            } catch(Exception e) {
                // Logged and rethrown unchanged, so the error leaves the ExecutingWebRequest
                // handler and reaches the code that started the request.
                Logger.Error("Could not authenticate using CloudId", e);
                throw;
            }

        }

        /// <summary>
        /// Builds a form post from HTML: the first form's action, plus every hidden input anywhere
        /// on the page in document order, as name=UrlEncode(HtmlDecode(value)) joined by '&amp;'.
        /// For hidden a with value x&amp;amp;y, a text input b, and hidden c with value 1, the body
        /// is a=x%26y&amp;c=1.
        /// </summary>
        private static FormInputData GetFormDataFromHtmlString(string bigResult) {

            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(bigResult);
            
            // Fix for the Unclosed-parameter
            HtmlNode.ElementsFlags.Remove("form");

            // SelectNodes returns null when nothing matches, so a page with no form throws here
            // and one with no input throws at the loop; either surfaces through the caller's
            // catch.
            HtmlAgilityPack.HtmlNode form = doc.DocumentNode.SelectNodes("//form")[0];
            HtmlAgilityPack.HtmlNodeCollection htmlNodes = doc.DocumentNode.SelectNodes("//input");
            // The action goes unchanged to WebRequest.Create, so it must be an absolute URL.
            string action = form.Attributes["action"].Value;

            StringBuilder sb = new StringBuilder();
            string type;
            string first = "";
            foreach(HtmlNode input in htmlNodes) {
                // The type match is exact and case-sensitive; every input needs a type attribute
                // and each hidden one a value and name, or the null attribute throws.
                type = input.Attributes["type"].Value;
                if("hidden".Equals(type)) {
                    string value = input.Attributes["value"].Value;
                    string htmlDecoded = HttpUtility.HtmlDecode(value);
                    string urlEncoded = HttpUtility.UrlEncode(htmlDecoded);
                    string name = input.Attributes["name"].Value;
                    sb.Append(first);
                    sb.Append(name);
                    sb.Append("=");
                    sb.Append(urlEncoded);
                    // The separator starts empty so the body has no leading '&'; with no hidden
                    // inputs the body is empty.
                    first = "&";
                }

            }

            return new FormInputData{FormUrlEncoded =sb.ToString(), Action = action};
        }
    }

}
