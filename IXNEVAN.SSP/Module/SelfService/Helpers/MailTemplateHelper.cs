/*
 * Renders an email body with RazorEngine, using a JSON document as the dynamic model, and inserts
 * a link to the ticket. Render shields the {linkToTicket} placeholder first. It then calls
 * FixTokens to turn every other {...} token into a Razor expression on Model, prepends helper
 * lambdas and a model directive, and parses the result. Last, it swaps the placeholder for an
 * anchor built from app settings or a default address. FixTokens relies on GetPropName to find the
 * property named inside a token. Any failure is logged and returned as text in place of the body.
 */
using System;
using System.Configuration;
using System.Dynamic;
using System.Text.RegularExpressions;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Common.Utilities;
using IXNEVAN.SSP.Model.JsonModel;
using Newtonsoft.Json.Linq;
using RazorEngine;
using RazorEngine.Templating;

namespace IXNEVAN.SSP.Module.SelfService.Helpers
{
    public static class MailTemplateHelper
    {

        public static string Render(long ticketId, string body, string json)
        {
            // On failure this prefix plus the exception text becomes the return value. The link
            // substitution below still runs on it.
            var ret = "Error in template ";
            try
            {
                if (body == null)
                {
                    // A null body returns an empty string straight away, with no link inserted.
                    return "";
                }


                // This parsed copy only tells FixTokens which properties exist. Invalid JSON
                // throws here and falls to the catch.
                JObject json2 = JObject.Parse(json);

                // The link placeholder is renamed before FixTokens, so it is not rewritten into a
                // Model accessor. The marker is turned into the anchor after rendering.
                body = body.Replace("{linkToTicket}", "##linkToTicket##");
                // Tokens are fixed before the @{ } block is prepended, so the braces of that block
                // are never treated as tokens.
                body = FixTokens(body, json2);

                // bind Func to template - not really used anymore
                var headerTemplate = @"System.Func<object, object> UPPER = (inputString) => { return (inputString == null) ? inputString : inputString.ToString().ToUpper(); };";
                var footerTemplate = @"System.Func<object, object> LOWER = (inputString) => { return (inputString == null) ? inputString : inputString.ToString().ToLower(); };";
                body = @"@{ " + headerTemplate + " " + footerTemplate + " } " + body;
                // The model directive is put in front of everything else, so it becomes the
                // template's first line.
                body = "@model dynamic \r\n" + body;

                // Parsed again as dynamic, so Model.Name in the template resolves against the JSON
                // properties.
                dynamic model = JObject.Parse(json);                

                // use a viewbag if required
                DynamicViewBag viewBag = new DynamicViewBag();

                TemplateService ts = new TemplateService();

                var html = ts.Parse(body, model, viewBag, null);

                ret = html;

            }
            catch (Exception ex)
            {
                ret += ex.ToString();

                Logger.Error("Exception in MailTemplateHelper ", ex);
            }

            var toToken = "https://group.brisavik.net/selfservice/Pages/portal.aspx?ticketId=" + ticketId;

            var configuredHref = ConfigurationManager.AppSettings["TicketLinkHref"];
            if (!String.IsNullOrEmpty(configuredHref))
            {
                // The setting is a format string with {0} for the ticket id. A value ending in
                // "?id={0}" with ticket 42 gives "?id=42".
                toToken = String.Format(configuredHref, ticketId);
            }

            var configuredTitle = ConfigurationManager.AppSettings["TicketLinkTitle"];
            var linkTitle = !String.IsNullOrEmpty(configuredTitle) ? configuredTitle : "selfservice";

            var href = String.Format("<a href='{0}'>{1}</a>", toToken, linkTitle);

            // Every marker is replaced with an anchor whose text is the configured title, or
            // "selfservice" if none is set.
            ret = ret.Replace("##linkToTicket##", href);
            return ret;
        }

        /// <summary>
        /// Returns the text inside the first pair of parentheses, or the input unchanged when there
        /// is none. "UPPER(Name)" gives "Name", and "Name" gives "Name".
        /// </summary>
        public static string GetPropName(string s)
        {
            // ska finnas 0 - eller högst 1 property i ett token {prop}
            if (s == null)
                return s;

            // The match is lazy, so "f(a)(b)" yields "a". "f()" yields an empty string, which
            // FixTokens then skips.
            var matches = Regex.Matches(s, @"(?<=\()(.*?)(?=\))");

            foreach (Match match in matches)
            {
                var output = match.Value;
                return output;
            }

            return s;
        }

        public static string FixTokens(string body, JObject model)
        {
            // we want to inject "Model," in front of properties.. but some properties need to be postfixed.. 

            var ret = body;

            //Loop through and convert to tokens
            var matches = Regex.Matches(body, @"{.*?}");
            // Each non-greedy match runs from one "{" to the nearest "}", so "{A} and {B}" gives
            // two tokens.
            foreach (Match match in matches)
            {
                var pre = match.Value;
                // Strips the braces: "{UPPER(Name)}" becomes "UPPER(Name)".
                var newString = match.Value.Substring(1, match.Value.Length - 2);
                var tokenField = GetPropName(newString);

                if (!String.IsNullOrEmpty(tokenField))
                {

                    // Check if there's a property with "Str" added
                    string suffix = "";
                    // When the model also has a property named with "Str" added, for example
                    // "CreatedStr" for "Created", that property is used instead.
                    if (model[tokenField + "Str"] != null)
                    {
                        suffix = "Str";
                    }

                    var accessor = "Model." + tokenField + suffix;
                    // "{UPPER(Name)}" becomes "@UPPER(Model.Name)". "{Created}" becomes
                    // "@Model.CreatedStr" when CreatedStr exists.
                    var post = "@" + newString.Replace(tokenField, accessor);
                    // Replace rewrites every copy of the token at once, so later duplicate matches
                    // find nothing left to replace.
                    ret = ret.Replace(pre, post);
                }
            }

            return ret;
        }
    }
}
