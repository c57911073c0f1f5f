/*
 * Reads string values out of dynamic objects, and copies a JObject's top-level properties into an
 * ExpandoObject. CloneJObject walks the property names and hands each one to CopyValue. CopyValue
 * copies only string, integer, date and float tokens. Other kinds of property, such as booleans,
 * nulls, arrays and nested objects, are left out of the clone.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Helpers
{
    public class DynamicHelper
    {


        public static string GetString(dynamic o, string s)
        {
            if (o == null)
                return null;
            // Needs an object with a string indexer, such as a JObject, where a missing property
            // reads as null.
            if (o[s] == null)
                return null;

            return o[s].ToString();
        }

        public static dynamic CloneJObject(JObject o)
        {
            dynamic ret = new ExpandoObject();
            var names = o.Properties().Select(p => p.Name).ToList();
            foreach (var name in names)
            {
                CopyValue(name, o, ret);
            }
            return ret;
        }

        public static void CopyValue(string name, JObject jb, ExpandoObject eo)
        {
            // ExpandoObject implements a string-keyed dictionary, so properties can be added by
            // runtime name through this view.
            IDictionary<string, dynamic> edict = eo;
            var jval = jb.GetValue(name);
            if (jval != null)
            {
                if (jval.Type == Newtonsoft.Json.Linq.JTokenType.String)
                {
                    edict[name] = jval.Value<string>();
                }
                else if (jval.Type == Newtonsoft.Json.Linq.JTokenType.Integer)
                {
                    // Integers are stored as long, so values beyond the int range still fit.
                    edict[name] = jval.Value<long>();
                }
                else if (jval.Type == Newtonsoft.Json.Linq.JTokenType.Date)
                {
                    edict[name] = jval.Value<DateTime>();
                }
                else if (jval.Type == Newtonsoft.Json.Linq.JTokenType.Float)
                {
                    edict[name] = jval.Value<double>();
                }
            }
        }
    }

}
