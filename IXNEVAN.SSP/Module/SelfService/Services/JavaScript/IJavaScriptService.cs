/*
 * Contract for running script against JSON. It yields a typed result that falls back to a given
 * default, a bool computed from two JObjects, or a rendered template string.
 */
using Newtonsoft.Json.Linq;
using System.ComponentModel.Composition;

namespace IXNEVAN.SSP.Module.SelfService.Services.JavaScript
{
    public interface IJavaScriptService
    {
        R ExecuteStatement<R>(string json, string taskResult, string script, R defaultValue);
        bool ExecuteBoolStatement(JObject mainObject, JObject taskObject, string script, bool defaultValue);
        string ExecuteTemplate(string json, string script);
    }
}
