/*
 * Turns the top page of a ParserContext, a BSON document with a shapes array, into a flat JSON
 * array of dashboard icon objects. parse hands pc.Top to parseDashboard, which keeps only shapes
 * whose content type is FlowFormDashboardIcon and builds each one through parseIcon. It then
 * groups the icons into rows by y position and flattens them top to bottom and left to right.
 * parseIcon copies the icon's external properties. Through findFormGuid it also looks up the
 * linked child page in the context and records the guid of that page's first FlowFormForm shape.
 */
using MongoDB.Bson;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IXNEVAN.SSP.Common.Logging;
using System;

namespace IXNEVAN.SSP.Module.SelfService.Services.Workflow
{
    public class DashboardParser : AbstractParser {

        public JArray parse(ParserContext pc)
        {
            
            return parseDashboard(pc, pc.Top);
        }

        /// <summary>
        /// The form must hold a string "guid", or GetValue or AsString throws before any shape is
        /// read. With no "shapes" key the result is an empty array.
        /// </summary>
        private JArray parseDashboard(ParserContext pc, BsonDocument form)
        {
            JArray dashboard = new JArray();
            string workflowGuid = form.GetValue("guid").AsString;
            if (form.Contains("shapes"))
            {
                // Each key is the y of the first icon that opened the row, and later icons within
                // 16 units of that key join it.
                Dictionary<double, List<JObject>> rows = new Dictionary<double, List<JObject>>();

                foreach (BsonDocument shape in form["shapes"].AsBsonArray.Cast<BsonDocument>())
                {
                    var shapeGuid = ParserHelper.SafeGetString(shape, "shapeTypeGuid");
                    var symbolTypeString = getContentType(shapeGuid);
                    var symbolGuid = ParserHelper.SafeGetString(shape, "pageInstanceGuid");
                    // Only dashboard icons are handled here; shapes of any other content type are
                    // skipped.
                    switch (symbolTypeString)
                    {
                        case "FlowFormDashboardIcon":
                            var iconJObj = parseIcon(pc, shape);
                            // A null icon means its id was "skip", so it takes no place in any
                            // row.
                            if (iconJObj != null)
                            {
                                Point p = ParserHelper.SafeGetPoint(iconJObj);
                                // If icons have y = 100, 110 and 130, then 100 opens a row, 110
                                // joins it because |110 − 100| < 16, and 130 opens a new row
                                // because |130 − 100| = 30. Distance is measured only from the row
                                // key, so rows do not chain. If several keys are close enough, the
                                // first one the dictionary yields wins.
                                double groupOn = rows.Keys.Where(d => Math.Abs(d - p.Y) < 16).DefaultIfEmpty(double.NaN).First();
                                if (!double.IsNaN(groupOn))
                                {
                                    rows[groupOn].Add(iconJObj);
                                }
                                else
                                {
                                    rows[p.Y] = new List<JObject>();
                                    rows[p.Y].Add(iconJObj);
                                }
                            }
                            break;
                    }
                }

                // Rows come out in ascending key order and icons within a row in ascending "x", so
                // a row reads left to right. The icons keep their x and y in the output.
                foreach (double yVal in rows.Keys.OrderBy(k => k))
                {
                    foreach (JObject columnJObj in rows[yVal].OrderBy(o1 => o1.Value<double>("x")))
                    {
                        dashboard.Add(columnJObj);
                    }
                }
            }

            return dashboard;
        }



        /// <summary>
        /// Returns null when the external id is "skip". If there are no external properties, it
        /// returns an icon holding only an empty "form" object.
        /// </summary>
        private JObject parseIcon(ParserContext pc, BsonDocument component)
        {
            JObject dashobardIconObject = new JObject();
            BsonDocument properties = ParserHelper.SafeGetChild(component, "properties", "external");
            BsonDocument propertiesBox = ParserHelper.SafeGetChild(component, "properties");
            // Title, type, ticketTitle, onLoad, buttons and workflowGuid go on this nested form
            // object; id, title, type, adgroup, imageUrl, description, formGuid, x and y go on the
            // icon itself.
            JObject formObject = new JObject();
            dashobardIconObject["form"] = formObject;
            if (properties != null)
            {
                var id = ParserHelper.SafeGetString(properties, "id");
                if ("skip".Equals(id))
                    return null;
                var type = ParserHelper.SafeGetString(properties, "type");
                ParserHelper.SafeAddString(properties, dashobardIconObject, "id");
                ParserHelper.SafeAddString(properties, formObject, "title");
                ParserHelper.SafeAddString(properties, dashobardIconObject, "title");
                ParserHelper.SafeAddString(properties, dashobardIconObject, "adgroup");
                // formType is written to both the icon and its form, and only when it is
                // non-empty.
                var formType = ParserHelper.SafeGetString(properties, "formType");
                if (!string.IsNullOrEmpty(formType))
                {
                    dashobardIconObject["type"] = formType;
                    formObject["type"] = formType;
                }
                ParserHelper.SafeAddString(properties, dashobardIconObject, "imageUrl");
                ParserHelper.SafeAddString(properties, dashobardIconObject, "description");
                ParserHelper.SafeAddString(properties, formObject, "ticketTitle");
                var onLoad = ParserHelper.SafeGetString(properties, "onLoad");
                if (!string.IsNullOrEmpty(onLoad))
                {
                    // The value is wrapped in ¤¤¤ on both sides, so onLoad "init()" becomes
                    // "¤¤¤init()¤¤¤"; buttons below is wrapped the same way.
                    formObject["onLoad"] = "¤¤¤" + onLoad + "¤¤¤";
                }
                var buttons = ParserHelper.SafeGetString(properties, "buttons");
                if (!string.IsNullOrEmpty(buttons))
                {
                    formObject["buttons"] = "¤¤¤" + buttons + "¤¤¤";
                }
             

                // This guid comes from the shape itself, not from its properties. It names the
                // child page in the context that is searched for a form.
                var formWorkflowGuid = ParserHelper.SafeGetString(component, "pageInstanceGuid");
                if (!string.IsNullOrEmpty(formWorkflowGuid))
                {
                    formObject["workflowGuid"] = formWorkflowGuid;
                    var formWorkflow = pc.GetChild(formWorkflowGuid);
                    var formGuid = findFormGuid(pc, formWorkflow);
                    // When the child page has no FlowFormForm shape with a guid, formGuid is left
                    // out of the icon.
                    if (!string.IsNullOrEmpty(formGuid))
                    {
                        dashobardIconObject["formGuid"] = formGuid;
                    }
                }


                // Position is set only when external properties exist, and parseDashboard reads it
                // to place the icon in a row.
                dashobardIconObject["x"] = ParserHelper.SafeGetDouble(component, "properties", "x");
                dashobardIconObject["y"] = ParserHelper.SafeGetDouble(component, "properties", "y");
            }

            return dashobardIconObject;
        }

        /// <summary>
        /// Scans the page's shapes in order and returns the pageInstanceGuid of the first
        /// FlowFormForm shape that has a non-empty one. It returns null if there is none or if
        /// "shapes" is absent.
        /// </summary>
        private string findFormGuid(ParserContext pc, BsonDocument pageWithSymbols)
        {
            try
            {
                if (pageWithSymbols.Contains("shapes"))
                {
                    var shapes = pageWithSymbols["shapes"].AsBsonArray.Cast<BsonDocument>();
                    foreach (BsonDocument shape in shapes)
                    {
                        var shapeGuid = ParserHelper.SafeGetString(shape, "shapeTypeGuid");
                        var symbolTypeString = getContentType(shapeGuid);
                        if ("FlowFormForm".Equals(symbolTypeString))
                        {
                            var formGuid = ParserHelper.SafeGetString(shape, "pageInstanceGuid");
                            if (!string.IsNullOrEmpty(formGuid))
                            {
                                return formGuid;
                            }
                        }

                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Error("findFormGuid can not parse page", ex);
                return null;
            }
            return null;
        }

        /// <summary>
        /// The value's text must parse as an int: "12" gives 12, "12.5" throws FormatException, and
        /// a missing key throws because GetValue returns null.
        /// </summary>
        private int getXY(JObject o, string key)
        {
            object kords = o.GetValue(key);
            return int.Parse(kords.ToString());
        }

        /// <summary>
        /// Removes x and y only from JSON objects; other token kinds are left as they are.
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

        /// <summary>
        /// Applies the single-token removal to each element in place.
        /// </summary>
        private void deleteXY(JArray array)
        {
            foreach (JToken jt in array)
            {
                deleteXY(jt);
            }
        }
    }
}
