/*
 * Wraps one Jurassic script engine that evaluates JavaScript conditions against JSON data. JSON
 * strings or JObjects are stored as globals named entity, task or item and are parsed inside the
 * engine, so scripts read them as objects. The engine and its globals live as long as the
 * instance. Values registered by one call stay visible to later calls, and the script-only
 * Evaluate overloads depend on such an earlier registration.
 */
using Jurassic;
using Newtonsoft.Json.Linq;
using System;
using System.Text;

namespace IXNEVAN.SSP.Services
{
    public class JavaScriptCommand
    {
        private ScriptEngine engine = new ScriptEngine();

        public bool EvaluateBool(JObject mainObject, JObject taskObject, string script)
        {
            RegisterJObject(mainObject, "item");
            RegisterJObject(taskObject, "task");

            // The value of the script's last expression is the result, read as a bool.
            var result = engine.Evaluate<bool>(script);
            return result;
        }
        //Register entity and taskJson
        public T Evaluate<T>(string entity, string taskJson, string script)
        {
            // Empty input becomes an empty object, so JSON.parse gets valid JSON instead of an
            // empty string.
            if (string.IsNullOrEmpty(entity)) entity = "{}";
            if (string.IsNullOrEmpty(taskJson)) taskJson = "{}";
            
            RegisterEntity(entity);
            RegisterTask(taskJson);
            
            var result = engine.Evaluate<T>(script);
            return result;
        }
        //Register entity and taskJson
        public bool Evaluate(string entity, string taskResult, string script)
        {
            return this.Evaluate<bool>(entity, taskResult, script);
        }

        //You must register entity and/or taskJson before calling this
        public T Evaluate<T>(string script)
        {
            return engine.Evaluate<T>(script);
        }

        //You must register entity and/or taskJson before calling this
        public bool Evaluate(string script)
        {
            return engine.Evaluate<bool>(script);
        }

        public void RegisterFunction(string name, Delegate function)
        {
            engine.SetGlobalFunction(name, function);
        }

        public void RegisterEntity(string entity)
        {
            engine.SetGlobalValue("entity", entity);
            // The string is first stored as a global and then replaced by its parsed object, so
            // scripts can use entity.someField rather than raw text. Invalid JSON makes this call
            // throw.
            engine.Execute("entity = JSON.parse(entity);");
        }

        public void RegisterJObject(JObject jobject, string parameterName)
        {
            var sb = new StringBuilder();

            // An empty parameter name registers nothing.
            if (!string.IsNullOrEmpty(parameterName))
            {
                // Compact formatting gives text such as {"a":1}, which the JSON.parse line below
                // turns back into an object.
                var entity = jobject.ToString(Newtonsoft.Json.Formatting.None);
                engine.SetGlobalValue(parameterName, entity);
                sb.Append(parameterName + " = JSON.parse(" + parameterName + ");\r\n");
                engine.Execute(sb.ToString());
            }
        }

        public void RegisterTask(string task)
        {
            engine.SetGlobalValue("task", task);
            engine.Execute("task = JSON.parse(task);");
        }

        public string GetEntity()
        {
            // Serializes the current entity, including any changes a script made to it.
            return engine.Evaluate<string>("JSON.stringify(entity)");
        }
    }
}
