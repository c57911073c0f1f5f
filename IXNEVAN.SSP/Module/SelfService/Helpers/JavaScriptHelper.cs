/*
 * Runs mail recipient, subject and body templates through the JavaScript template service, passing
 * the JSON data as the first argument. ProcessSubject and ProcessBody return the rendered text
 * unchanged. ProcessTo also splits the rendered recipients into an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using IXNEVAN.SSP.Module.SelfService.Services.JavaScript;

namespace IXNEVAN.SSP.Module.SelfService.Helpers
{
    public static class JavaScriptHelper
    {
        public static string[] ProcessTo(IJavaScriptService _javaScriptService, string to, string json)
        {
            var list = new List<string>();
            string to1 = _javaScriptService.ExecuteTemplate(json, to);
            // A null or empty rendered result gives an empty array.
            if (!String.IsNullOrEmpty(to1))
            {
                // Pieces are trimmed and empty ones dropped, so "a; ;b " becomes ["a","b"].
                string[] _to = to1.Split(';').Select(t => t.Trim()).Where(t => t.Length > 0).ToArray();
                if (_to.Length > 0)
                {
                    list.AddRange(_to);
                }
                else
                {
                    // If splitting leaves nothing, as with a result of " ; ", the untrimmed text
                    // is kept as one entry.
                    list.Add(to1);
                }

            }
            return list.ToArray();
        }

        public static string ProcessSubject(IJavaScriptService _javaScriptService, string subject, string json)
        {
            string subject1 = _javaScriptService.ExecuteTemplate(json, subject);
            return subject1;
        }

        public static string ProcessBody(IJavaScriptService _javaScriptService, string body, string json)
        {
            string body1 = _javaScriptService.ExecuteTemplate(json, body);
            return body1;
        }


    }
}
