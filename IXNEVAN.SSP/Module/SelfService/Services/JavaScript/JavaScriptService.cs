namespace IXNEVAN.SSP.Module.SelfService.Services.JavaScript
{
    using Common.Logging;
    using IXNEVAN.SSP.Services;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// Represents the JavaScriptService class.
    /// </summary>
    public class JavaScriptService : IJavaScriptService
    {

        /// <summary>
        /// Any error is logged with the template and data, and gives an empty string.
        /// </summary>
        public string ExecuteTemplate(string json, string template)
        {
            try {
                var javaScript = new JavaScriptTemplate();
                return javaScript.Evaluate(json, template);
            }
            catch (Exception e) {
                Logger.Error("Error in Template: " + template + " " + json, e);
                return "";
            }
        }

        /// <summary>
        /// Evaluates a script and returns its result, or the default value on error.
        /// </summary>
        /// <param name="json">Data as JSON.</param>
        /// <param name="taskJson">Task data as JSON.</param>
        /// <param name="script">Script to evaluate.</param>
        /// <param name="defaultValue">Value returned on error.</param>
        public R ExecuteStatement<R>(string json, string taskJson, string script, R defaultValue)
        {
            try
            {
                // A new engine is created per call, so no script state carries over between calls.
                var javaScript = new JavaScriptCommand();
                return javaScript.Evaluate<R>(json, taskJson, script);
            }
            catch (Exception e)
            {
                Logger.Error("Error in JavaScript: " + script + " " + json + " " + taskJson, e);
                // Callers cannot tell a script error from a result equal to defaultValue.
                return defaultValue;
            }
        }

        /// <summary>
        /// Same as ExecuteStatement, but it takes parsed JSON and returns a bool.
        /// </summary>
        public bool ExecuteBoolStatement(JObject json, JObject taskJson, string script, bool defaultValue)
        {
            try
            {
                var javaScript = new JavaScriptCommand();
                return javaScript.EvaluateBool(json, taskJson, script);
            }
            catch (Exception e)
            {
                Logger.Error("Error in JavaScript: " + script + " " + json + " " + taskJson, e);
                return defaultValue;
            }
        }

    }
}
