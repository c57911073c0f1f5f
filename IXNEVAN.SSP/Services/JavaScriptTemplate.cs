/*
 * Fills text templates from JSON data using a Jurassic engine. Evaluate installs a small
 * JavaScript function TE, stores the template and the parsed entity as globals, runs TE and
 * returns the filled text. Placeholders of the form {path} are replaced by the value of data.path.
 * The engine and its globals persist for the lifetime of the instance.
 */
using Jurassic;

namespace IXNEVAN.SSP.Services
{
    public class JavaScriptTemplate
    {
        private ScriptEngine engine = new ScriptEngine();

        public string Evaluate(string entity, string template)
        {
            RegisterTE(); //Add TE function to engine
            RegisterTemplate(template);
            RegisterEntity(entity);
            // Example: the template 'Dear {title},' with entity {"title":"Manager"} gives 'Dear
            // Manager,'.
            var script = "TE(myTemplate, entity)";
            var result = engine.Evaluate<string>(script);
            // Restores the line breaks and tabs that RegisterTemplate swapped for markers. Any
            // literal ¤1, ¤2 or ¤3 in the template or in the data also turns into a line break or
            // tab here.
            result = result.Replace("¤1", "\n");
            result = result.Replace("¤2", "\r");
            result = result.Replace("¤3", "\t");
            return result;
        }
         
        public T Evaluate<T>(string script)
        {
            return engine.Evaluate<T>(script);
        }

        public bool Evaluate(string script)
        {
            return engine.Evaluate<bool>(script);
        }

        public void RegisterFunction(string name, System.Delegate function)
        {
            engine.SetGlobalFunction(name, function);
        }

        public void RegisterEntity(string entity)
        {
            engine.SetGlobalValue("entity", entity);
            engine.Execute("entity = JSON.parse(entity);");
        }

        public void RegisterTemplate(string template)
        {
            // An empty template leaves myTemplate as it was.
            if (!string.IsNullOrEmpty(template))
            {
                // Newlines, carriage returns and tabs are replaced by marker text before the
                // template reaches the engine. Evaluate swaps them back afterwards.
                template = template.Replace("\n", "¤1");
                template = template.Replace("\r", "¤2");
                template = template.Replace("\t", "¤3");
                engine.SetGlobalValue("myTemplate", template);
            }
        }

        /// <summary>
        /// Add TE function (a small template engine that replaces {property} with data.property).
        /// </summary>
        public void RegisterTE()
        {
            // TE walks every {...} match. Text between matches is pushed as a JSON string literal
            // and each placeholder as the expression data.<name>; the generated code ends by
            // joining the pieces, and eval runs it. For 'A{x}B' it builds r.push("A");
            // r.push(data.x); r.push("B"); r.join(""). A missing property yields undefined, which
            // join writes as an empty string, and a falsy template makes TE return undefined.
            var te = @"
                
function TE(html, data) {
    if (html) {
        var code = 'var r=[];\n';
        var cursor = 0;
        var addString = function(line) {
            if (line) {
                code += 'r.push(' + JSON.stringify(line) + ');\n'
            }
        }
        var addCode = function(line) {
            code += 'r.push(' + (line ? 'data.' + line : """") + ');\n'
        }
        var match = null;
        var re = /\{([^}]+)\}/g;
        while(match = re.exec(html)) {
            var stringPart = html.slice(cursor, match.index);
            var codePart = match[1];
            addString(stringPart);
            addCode(codePart);
            cursor = match.index + match[0].length;
        }
        addString(html.substr(cursor, html.length - cursor));
        code += 'r.join("""");';
        return eval(code);
    }
};
                ";
            engine.Execute(te);
        }

        public string GetEntity()
        {
            return engine.Evaluate<string>("JSON.stringify(entity)");
        }
    }
}
