/*
 * Turns the top page of a ParserContext into a JSON object whose "columns" array lists
 * FlowFormField shapes in reading order. parseView groups fields into rows by y the same way as
 * the dashboard parser, sorts each row by x, and then removes x and y from every column.
 * parseColumn copies id, title, width, format and dataType from the shape's external properties.
 */
using MongoDB.Bson;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace IXNEVAN.SSP.Module.SelfService.Services.Workflow
{
    public class ViewParser : AbstractParser {

        public JObject parse(ParserContext pc)
        {
            return parseView(pc,pc.Top);
        }

        /// <summary>
        /// The form must hold a string "guid". With no "shapes" key, the result is an empty object
        /// with no "columns" property.
        /// </summary>
        private JObject parseView(ParserContext pc, BsonDocument form)
        {
            JObject viewParser = new JObject();
            string workflowGuid = form.GetValue("guid").AsString;
            if (form.Contains("shapes"))
            {
                Dictionary<double, List<JObject>> rows = new Dictionary<double, List<JObject>>();

                foreach (BsonDocument shape in form["shapes"].AsBsonArray.Cast<BsonDocument>())
                {
                    var shapeGuid = ParserHelper.SafeGetString(shape, "shapeTypeGuid");
                    var symbolTypeString = getContentType(shapeGuid);
                    var symbolGuid = ParserHelper.SafeGetString(shape, "pageInstanceGuid");
                    switch (symbolTypeString)
                    {
                        case "FlowFormField":
                           // parseColumn never returns null, so unlike dashboard icons every field
                           // shape is placed in a row.
                           var columnJObj = parseColumn(shape);
                           Point p = ParserHelper.SafeGetPoint(columnJObj);
                           // A field joins an existing row when its y is within 16 of that row's
                           // key. For example, keys 40 and 60 stay apart because |60 − 40| = 20.
                           double groupOn = rows.Keys.Where(d => System.Math.Abs(d - p.Y) < 16).DefaultIfEmpty(double.NaN).First();
                            if (!double.IsNaN(groupOn))
                            {
                                rows[groupOn].Add(columnJObj);
                            }
                            else
                            {
                                rows[p.Y] = new List<JObject>();
                                rows[p.Y].Add(columnJObj);
                            }

                            break;
                    }
                }

                JArray columns = new JArray();
                foreach (double yVal in rows.Keys.OrderBy(k => k))
                {
                    foreach (JObject columnJObj in rows[yVal].OrderBy(o1 => o1.Value<double>("x")))
                    {
                        columns.Add(columnJObj);
                    }
                }

                viewParser["columns"] = columns;
                // x and y are removed only after sorting, because the sort reads "x"; they serve
                // for layout only and do not reach the output.
                deleteXY(columns);
            }

            return viewParser;
        }

        /// <summary>
        /// Returns an empty object when the shape has no external properties; otherwise position is
        /// copied along with the listed strings.
        /// </summary>
        private JObject parseColumn(BsonDocument component)
        {
            JObject columnJObj = new JObject();
            BsonDocument properties = ParserHelper.SafeGetChild(component, "properties", "external");
            if (properties != null)
            {
                var type = ParserHelper.SafeGetString(properties, "type");
                ParserHelper.SafeAddString(properties, columnJObj, "id");
                ParserHelper.SafeAddString(properties, columnJObj, "title");
                columnJObj["x"] = ParserHelper.SafeGetDouble(component, "properties", "x");
                columnJObj["y"] = ParserHelper.SafeGetDouble(component, "properties", "y");
                ParserHelper.SafeAddString(properties, columnJObj, "width", "width");
                ParserHelper.SafeAddString(properties, columnJObj, "format", "format");
                ParserHelper.SafeAddString(properties, columnJObj, "dataType", "dataType");
            }
            return columnJObj;
        }


    /// <summary>
    /// Parses the value's text as an int, and throws on a missing key or non-integer text such as
    /// "3.5".
    /// </summary>
    private int getXY(JObject o, string key)
        {
            object kords = o.GetValue(key);
            return int.Parse(kords.ToString());
        }

        /// <summary>
        /// Non-object tokens are ignored; objects lose their x and y keys in place.
        /// </summary>
        private void deleteXY(JToken jt)
        {
            JObject obj = jt as JObject;
            if (obj != null)
            {
                obj.Remove("x");
                obj.Remove("y");
            }
        }

        private void deleteXY(JArray array)
        {
            foreach (JToken jt in array)
            {
                deleteXY(jt);
            }
        }
    }
}
