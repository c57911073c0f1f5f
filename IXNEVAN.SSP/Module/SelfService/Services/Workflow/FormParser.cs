/*
 * Turns a stored form layout, a tree of BSON pages whose shapes are tabs, groups, fields, values
 * and datasources, into a JSON form definition with a "tabs" array and a "groups" array. parse
 * starts at the context's top page; parseForm first builds every datasource and user group from
 * the top page's shapes, then parses each tab, and each tab parses its groups and the fields that
 * lie inside each group's rectangle. Child pages are reached through pc.GetChild with a shape's
 * pageInstanceGuid. Shape coordinates set the output order: tabs left to right, groups and values
 * top to bottom, and fields row by row. The coordinates are removed once sorting is done.
 */
using MongoDB.Bson;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Web;


namespace IXNEVAN.SSP.Module.SelfService.Services.Workflow
{
    public class FormParser
    {
        /// <summary>
        /// Entry point: the result depends only on the page that pc.Top returns and on the child
        /// pages reachable from it through pc.GetChild.
        /// </summary>
        public JObject parse(ParserContext pc)
        {
            return parseForm(pc, pc.Top);
        }

        /// <summary>
        /// Maps a shape type GUID to the content-type label the parsers switch on. Several
        /// different GUIDs map to the same label. Any GUID not listed, including null, gives null,
        /// which every caller's if-chain drops into its skip branch.
        /// </summary>
        private string getContentType(string shapeTypeGuid)
        {
            if (("e53cd784-613b-43d9-8ab6-5cd62c059341").Equals(shapeTypeGuid))
            {
                return "FlowFormTab";
            }
            else if ("85b2aa30-a521-4a5a-bcbc-de1548b03e3b".Equals(shapeTypeGuid))
            {
                return "datasource";
            }
            else if ("559a86fd-6f08-4745-a045-79d19dab7021".Equals(shapeTypeGuid))
            {
                return "service";  // not used anymore SPLevel.Apps.Form.Service
            }
            else if (("2927b762-f294-49dc-ace4-6a2df3959b37").Equals(shapeTypeGuid))
            {
                return "FlowFormGroup";
            }
            else if (("3a0d3af4-04ab-48a8-9e5f-e19f7177ee16").Equals(shapeTypeGuid))
            {
                return "FlowFormField";
            }
            else if (("63f41cce-e00b-45a8-a737-3bf37ecc0f0c").Equals(shapeTypeGuid))
            {
                return "Pil";
            }
            else if (("ac53c971-4947-41c8-9e69-f04b72f3a226").Equals(shapeTypeGuid))
            {
                return "FlowFormValue";
            }
            else if (("05ad53a9-6a4b-4e99-8494-be8323637a49").Equals(shapeTypeGuid))
            {
                return "FlowFormTab";
            }
            else if (("a5ca6c40-0ef2-47e7-9b46-1c08ef8f2a46").Equals(shapeTypeGuid))
            {
                return "datasource";
            }
            else if (("d6493697-ba86-466a-8b47-6bf57426c431").Equals(shapeTypeGuid))
            {
                return "service";  // not used anymore SPLevel.Apps.Form.Service
            }
            else if (("f6d69847-31c5-47f3-9151-8b6de83d8564").Equals(shapeTypeGuid))
            {
                return "FlowFormGroup";
            }
            else if (("6fe65e9d-9351-48cd-b750-60acf33c4fcd").Equals(shapeTypeGuid))
            {
                return "FlowFormValue";
            }
            else if (("3757362c-f1f8-4eb7-afed-a53c05904d3e").Equals(shapeTypeGuid))
            {
                return "FlowFormField";
            }
            else if (("63f41cce-e00b-45a8-a737-3bf37ecc0f0c").Equals(shapeTypeGuid))
            {
                return "Pil";
            } 

            return null;

        }

        /// <summary>
        /// Builds the top-level JSON object. When the page has no "shapes" element it returns an
        /// empty object, with no "tabs" or "groups" keys at all.
        /// </summary>
        private JObject parseForm(ParserContext pc, BsonDocument form)
        {
            JObject o = new JObject();
            String idOfPage = form.GetValue("guid").AsString;

            if (form.Contains("shapes"))
            {
                // tabList collects tabs unsorted so they can be ordered by x afterwards.
                // dataSourceList must be complete before any tab is parsed, because parseField
                // resolves select items from it.
                List<JObject> tabList = new List<JObject>();
                List<JObject> dataSourceList = new List<JObject>();
                JArray groups = new JArray();
                // for each "shape" (that is a tab/datasource) children, build up the tab/datasource
                // and save into list to be able to sort them
                                
                foreach (BsonDocument child in form["shapes"].AsBsonArray.Cast<BsonDocument>())
                {
                    // First pass: handles only datasource shapes. This must run before the tab
                    // pass below so every field can find its datasource regardless of the order
                    // shapes appear in.
                    String shapeTypeGuid = ParserHelper.SafeGetString(child, "shapeTypeGuid");
                    String contentType = getContentType(shapeTypeGuid);

                    String pageInstanceGuid = ParserHelper.SafeGetString(child, "pageInstanceGuid");                                        
                    // Starts as an empty string, so a datasource without an external block takes
                    // the plain-datasource branch, since "" does not end with "Group".
                    String datasourceName = "";
                    BsonDocument external = ParserHelper.SafeGetChild(child, "properties", "external");
                    if (external != null)
                    {
                        datasourceName = ParserHelper.SafeGetString(external, "title");
                    }

                    // A datasource whose external title does not end in "Group" becomes a value
                    // list; for example the title "Countries" takes this branch, and
                    // "ApproversGroup" takes the next one.
                    if (("datasource").Equals(contentType) &&  datasourceName != null &&  !datasourceName.EndsWith("Group"))
                    {
                        // The shape only points at another page; that page holds the FlowFormValue
                        // shapes that become the items.
                        BsonDocument tabWithDataSource = pc.GetChild(pageInstanceGuid);

                        // Whatever parseDataSource returns is added to dataSourceList, so on
                        // failure that entry is null.
                        JObject dataSource = parseDataSource(pc, tabWithDataSource, child);
                        dataSourceList.Add(dataSource);
                    }
                    if (("datasource").Equals(contentType) && datasourceName != null && datasourceName.EndsWith("Group"))
                    {
                        BsonDocument datasource = pc.GetChild(pageInstanceGuid);

                        // Group datasources go to the top-level "groups" array as id/title plus a
                        // "users" list; they are never consulted by field parsing.
                        JObject group = parseGroup(pc, datasource, child);
                        groups.Add(group);
                    }
                }

                // iterate through all children again and parse the tabs nad datasources

                foreach (BsonDocument child in form["shapes"].AsBsonArray.Cast<BsonDocument>())
                {
                     
                    // Second pass: only FlowFormTab shapes produce output here. Datasource and
                    // service shapes were handled or ignored above, and any other type is skipped.
                    String shapeTypeGuid = ParserHelper.SafeGetString(child, "shapeTypeGuid");
                    String contentType = getContentType(shapeTypeGuid);

                    String pageInstanceGuid = ParserHelper.SafeGetString(child, "pageInstanceGuid");
                   

                    if (("FlowFormTab").Equals(contentType))
                    {                        
                        // load the tab part of the page
                        BsonDocument tab = pc.GetChild(pageInstanceGuid);
                        // parseTab returns null when the tab shape is null, and a partly built
                        // object when it logs an exception.
                        JObject oneTab = parseTab(pc, tab, child, dataSourceList);
                        tabList.Add(oneTab);                        
                    }
                    else if (("datasource").Equals(contentType))
                    {
                        continue; // do nothing
                    }
                    else if (("service").Equals(contentType))  // not used anymore SPLevel.Apps.Form.Service
                    {
                        continue; // do nothing
                    }
                    else 
                    {
                        // not supported and skipped for now
                    }
                }

                JArray tabs = new JArray();
                o["tabs"] = tabs;
                o["groups"] = groups;
                // Add sorted tabs to JSON output list
                foreach (JObject j in tabList.OrderBy(item => getXY(item, "x"))) 
                {
                    tabs.Add(j);
                }
                // Coordinates are only needed for ordering, so they are stripped after sorting and
                // never reach the output.
                deleteXY(tabs);
            }
            return o;
        }

        /// <summary>
        /// Builds a layout group (a box of fields on a tab) from its external block. It returns
        /// null when there is no external block, which parseTab uses to skip the shape.
        /// </summary>
        private JObject parseGroup(BsonDocument component)
        {
            JObject o = new JObject();
         
            BsonDocument external = ParserHelper.SafeGetChild(component, "properties", "external");
            if (external != null)
            {
                String type = ParserHelper.SafeGetString(external, "type");                
                o["id"] = ParserHelper.SafeGetString(external, "id");
                o["title"] = ParserHelper.SafeGetString(external, "title");
                // x and y are kept only so parseTab can sort groups by y; they are removed
                // afterwards.
                o["x"] = ParserHelper.SafeGetDouble(component, "properties", "x");
                o["y"] = ParserHelper.SafeGetDouble(component, "properties", "y");
               

                // Only the column values "1", "2" and "100" set "type". Any other value, or a
                // missing one, leaves the group without a "type" key.
                String columns = ParserHelper.SafeGetString(external, "columns");
                if (columns == "1")
                {
                    o["type"] = "oneColumn";
                }
                if (columns == "2")
                {
                    o["type"] = "twoColumn";
                }
                if (columns == "100")
                {
                    o["type"] = "heading";
                }
                Console.WriteLine("group title: " + o["title"]);                
            }
            else
            {
                return null;
            }
            return o;
        }
        /// <summary>
        /// Builds one field object from a FlowFormField shape, copying its external properties and
        /// then adding type-specific extras. dataSourceList is used only by the select-like types.
        /// With no external block the result carries no keys at all, not even x and y.
        /// </summary>
        private JObject parseField(BsonDocument component, List<JObject> dataSourceList)
        {
            JObject o = new JObject();

            BsonDocument external = ParserHelper.SafeGetChild(component, "properties", "external");
            if (external != null)
            {
                String type = ParserHelper.SafeGetString(external, "type");
                ParserHelper.SafeAddString(external, o, "id");
                ParserHelper.SafeAddString(external, o, "title");                
                o["x"] = ParserHelper.SafeGetDouble(component, "properties", "x");
                o["y"] = ParserHelper.SafeGetDouble(component, "properties", "y");

                

                // The three-argument overload writes the value under the output name given last;
                // the hidden branch below overwrites those same isVisible and isRequired keys.
                ParserHelper.SafeAddString(external, o, "visible", "isVisible");
                ParserHelper.SafeAddString(external, o, "required", "isRequired");
                ParserHelper.SafeAddString(external, o, "tooltip", "tooltipText");
                ParserHelper.SafeAddString(external, o, "buttonTitle");
                ParserHelper.SafeAddString(external, o, "readPermissions");
                ParserHelper.SafeAddString(external, o, "writePermissions");
                ParserHelper.SafeAddString(external, o, "format");
                ParserHelper.SafeAddStringOrBool(external, o, "defaultValue");
                                
                // The raw "type" string is copied to the output and also drives the branch chain
                // below; an empty or missing type gets no extras.
                ParserHelper.SafeAddString(external, o, "type");
                String help = ParserHelper.SafeGetString(external, "iNeedHelp");
                if (!String.IsNullOrEmpty(help))
                {
                    // Free text from "iNeedHelp" is converted to HTML into "helpDialog" only when
                    // it is non-empty.
                    o["helpDialog"] = ParserHelper.UnsafeConvertTextToHtml(help);
                }
                


                if (!String.IsNullOrEmpty(type))
                {
                    if (("string").Equals(type))  // nothing needed
                    {
                        
                    }
                    else if (("stringWithButton").Equals(type))
                    {
                        String service = ParserHelper.SafeGetString(external, "service");
                        // Only this one service name produces a click action: two service calls in
                        // a fixed order, each writing into "data" through its named mapping. Any
                        // other service value leaves the button without onClick.
                        if (("GetUserFromIntegratorService").Equals(service))
                        {
                            JObject item1 = new JObject();
                            item1.Add("serviceName", "loadUserInfoService");
                            item1.Add("to", "data");
                            item1.Add("mappingName", "userInfoRestMapping");

                            JObject item2 = new JObject();
                            item2.Add("serviceName", "localTempService");
                            item2.Add("to", "data");
                            item2.Add("mappingName", "localTempMapping");


                            JArray items = new JArray();
                            items.Add(item1);
                            items.Add(item2);


                            JObject onClick = new JObject();
                            onClick.Add("services", items);
                            o["onClick"] = onClick;

                        }

                    }
                    else if (("date").Equals(type))
                    {
                        o["inputFieldClass"] = "KUI-form-input";
                    }
                    else if (("peoplePicker").Equals(type))  // nothing needed
                    {
                    }
                    else if (("checkbox").Equals(type))  // nothing needed
                    {
                    }
                    else if (("number").Equals(type))  // nothing needed
                    {
                    }
                    else if (("area").Equals(type))  // nothing needed
                    {
                    }
                    else if (("calculatedInput").Equals(type))
                    {
                        String formula = ParserHelper.SafeGetString(external, "formula");                        
                        // The formula is copied unchanged, so a missing formula yields whatever
                        // SafeGetString returns for it.
                        o["formula"] = formula;
                    }
                    else if (("fieldScript").Equals(type))
                    {
                        String fieldScriptString = ParserHelper.SafeGetString(external, "fieldScript");
                        // The script text is stored on the field; parseFields later emits it in
                        // place of the whole field object.
                        o["fieldScript"] = fieldScriptString;
                    }
                    else if (("select").Equals(type) || ("groupButtons").Equals(type) || ("radio").Equals(type) || ("checkboxGroup").Equals(type))  // get datasource and insert items, remove unused stuff
                    {
                        // Choice fields take their options from the datasource whose id matches
                        // "dataSource". dependsOn, when present, becomes the single argument
                        // passed along with cascading items.
                        String datasourceId = ParserHelper.SafeGetString(external, "dataSource");
                        JArray args = new JArray();
                        String dependsOn = ParserHelper.SafeGetString(external, "dependsOn");
                        if (!String.IsNullOrEmpty(dependsOn))
                        {
                            args.Add(dependsOn);
                        }
                        if (!String.IsNullOrEmpty(datasourceId))
                        {
                            // Every matching entry is applied in turn, so if two datasources share
                            // the id the last one in dataSourceList wins.
                            foreach (JObject datasource in dataSourceList)
                            {
                                JToken id = datasource.GetValue("id");
                                if (id != null)
                                {
                                    if (datasourceId.Equals(id.ToString()))
                                    {
                                        // Only the cascade object built by parseDataSource carries
                                        // "isCascade". In that case items is a map from parent
                                        // value id to its child list, and it is wrapped with args
                                        // under "cascade". A flat datasource puts its value list
                                        // directly under "items".
                                        if (datasource.GetValue("isCascade") != null)
                                        {
                                            JObject cascade = new JObject();
                                            cascade["items"] = datasource.GetValue("items");
                                            cascade["args"] = args;
                                            o["cascade"] = cascade;
                                        }
                                        else
                                        {
                                            o["items"] = datasource.GetValue("items");
                                        }
                                    } 
                                }
                            }
                        }
                        // Format is dropped for every choice type, including when no datasource
                        // matched.
                        o.Remove("format");
                    }
                    else if (("yesno").Equals(type) || ("boolean").Equals(type)) // nothing needed
                    {
                    }
                    else if (("hidden").Equals(type))
                    {
                        // Hidden fields are forced to string "false" for both flags, overriding
                        // anything copied from the external block above.
                        o["isVisible"] = "false";
                        o["isRequired"] = "false";
                    }
                    else if (("readonly").Equals(type)) // nothing needed
                    {
                    }
                    else if (("blank").Equals(type)) // nothing needed
                    {
                    }
                    else // "string" for example
                    {
                    }


                }
            }
            return o;
        }

        /// <summary>
        /// Collects the fields whose position lies inside rectangle r and orders them into rows.
        /// shapes is the whole tab page, so each group call rescans every shape and keeps only
        /// fields inside its own rectangle.
        /// </summary>
        private JArray parseFields(Rect r, IEnumerable<BsonDocument> shapes, List<JObject> dataSourceList)
        {
            JArray result = new JArray();
            // Maps a row's y coordinate to the fields in that row; the first field seen in a row
            // fixes the key.
            Dictionary<double, List<JObject>> allItems = new Dictionary<double, List<JObject>>();
                                            
            // fill the dictionary so it contains the groups we have on the page
            foreach (BsonDocument child in shapes)
            {
                JObject o = new JObject();

                String shapeTypeGuid = ParserHelper.SafeGetString(child, "shapeTypeGuid");
                String contentType = getContentType(shapeTypeGuid);

                if (("FlowFormField").Equals(contentType))
                {
                    JObject field = parseField(child, dataSourceList);                                
                    // The field's own x and y, read back from the parsed object, are tested
                    // against the group rectangle. The field is parsed before the test, so fields
                    // outside r are built and then discarded.
                    Point p = ParserHelper.SafeGetPoint(field);
                    if (r.Contains(p))
                    {                        
                        // fix to avoid small positional differences
                        double y = allItems.Keys.Where(d => Math.Abs(d - p.Y) < 10).FirstOrDefault();
                        if (y > 0)
                        {
                            Console.WriteLine("creating y:" + y);
                            allItems[y].Add(field);                            
                        }
                        else
                        {
                            Console.WriteLine("adding y:" + p.Y);
                            allItems[p.Y] = new List<JObject>();
                            allItems[p.Y].Add(field);                            
                        }                            
                     }

                }
                else if (("FlowFormGroup").Equals(contentType))
                {
                    continue; // do nothing
                }
                else if (("Pil").Equals(contentType))
                {
                    continue; // do nothing
                }
                else
                {
                    // not supported and skipped for now
                }

            }

            // Rows are emitted top to bottom and fields within a row left to right, flattened into
            // a single array.
            foreach (double y in allItems.Keys.OrderBy(k => k))
            {
                foreach (JObject j in allItems[y].OrderBy(o1 => o1.GetValue("x").ToObject<double>()))
                {
                    

                    JToken fieldScript = j.GetValue("fieldScript");
                    if (fieldScript != null)
                    {
                        // A field with a script is replaced by its script text wrapped in "¤¤¤"
                        // markers as a plain string. deleteXY ignores such strings, because only
                        // JObject tokens lose x and y.
                        result.Add("¤¤¤" + fieldScript.ToString() + "¤¤¤");
                    }
                    else
                    {
                        result.Add(j);
                    }
                }
            }
            deleteXY(result);

            return result;
        }

        /// <summary>
        /// Builds one tab: id, title, optional HTML description, and its groups, each with its
        /// fields. Groups and fields are both read from pageWithTabs, the page that the tab shape
        /// points to. Any exception is logged, and the object built so far, or null, is returned.
        /// </summary>
        private JObject parseTab(ParserContext pc, BsonDocument pageWithTabs, BsonDocument tabShape, List<JObject> dataSourceList) 
        {
            JObject o = null;
            try
            {

                if (tabShape != null && tabShape != null)
                {
                    o = new JObject();

                    BsonDocument external = ParserHelper.SafeGetChild(tabShape, "properties", "external");
                    if (external != null)
                    {
                        // These keys are set only when the tab has an external block. Without it
                        // the tab has no x, and the x sort in parseForm reads a missing value.
                        o["id"] = ParserHelper.SafeGetString(external, "id");
                        o["title"] = ParserHelper.SafeGetString(external, "title");
                        String helpText = ParserHelper.SafeGetString(external, "description");
                        if (!String.IsNullOrEmpty(helpText))
                        {
                            o["description"] = ParserHelper.UnsafeConvertTextToHtml(helpText);

                        }
                        o["x"] = ParserHelper.SafeGetDouble(tabShape, "properties", "x");
                        o["y"] = ParserHelper.SafeGetDouble(tabShape, "properties", "y");
                        Console.WriteLine("------------------Tab:" + o["id"]);
                        Console.WriteLine("------------------Tab:" + o["title"]);
                    }
                    else
                    {
                        Console.WriteLine("Error: Found a form tab without external.");
                    }
                    String idOfPage = pageWithTabs.GetValue("guid").AsString;
                    if (pageWithTabs.Contains("shapes"))
                    {
                        List<JObject> groupList = new List<JObject>();
                        // allShapes is enumerated once to find groups and again inside each
                        // parseFields call, so field lookups see every shape on the page.
                        IEnumerable<BsonDocument> allShapes = pageWithTabs["shapes"].AsBsonArray.Cast<BsonDocument>();
                        foreach (BsonDocument child in allShapes)
                        {
                            JObject childO = new JObject();

                            String shapeTypeGuid = ParserHelper.SafeGetString(child, "shapeTypeGuid");
                            String contentType = getContentType(shapeTypeGuid);

                            if (("FlowFormGroup").Equals(contentType))
                            {
  
                                JObject group = parseGroup(child);
                                if (group != null) {
                                            groupList.Add(group);
                                            // The group's rectangle comes from its "properties";
                                            // it is the filter deciding which fields belong to
                                            // this group.
                                            Rect r = ParserHelper.SafeGetRect(child, "properties");
                                            Console.WriteLine("parsing fields");
                                            JArray fields = parseFields(r, allShapes, dataSourceList);                                            
                                            group["fields"] = fields;
                                }
                            }

                        }

                        JArray groups = new JArray();
                        // Add sorted groups to JSON output list
                        foreach (JObject j in groupList.OrderBy(item => getXY(item, "y")))
                        {
                            groups.Add(j);
                        }
                        deleteXY(groups);
                        o["groups"] = groups;
                    }
                }

            }
            catch (Exception e)
            {
                Common.Logging.Logger.Error("parseTab can not parse tab", e);
            }
            return o;
        }
        /// <summary>
        /// Reads a coordinate as a double and truncates it toward zero, for example 12.7 to 12 and
        /// -3.4 to -3, for use as a sort key.
        /// </summary>
        private int getXY(JObject o, String key)
        {
            JToken val = o.GetValue(key);
            return (int)val.ToObject<double>();
        }

        /// <summary>
        /// Reads a value's id and title (output as "name") plus the shape position. x and y are set
        /// even without an external block, so the value can always be sorted.
        /// </summary>
        private JObject parseFormvalue(BsonDocument component)
        {
            JObject o = new JObject();
            BsonDocument external = ParserHelper.SafeGetChild(component, "properties", "external");
            if (external != null)
            {
                String valueName = ParserHelper.SafeGetString(external, "title");
                o["id"] = ParserHelper.SafeGetId(external, "id");
                o["name"] = valueName;
            }

            o["x"] = ParserHelper.SafeGetDouble(component, "properties", "x");
            o["y"] = ParserHelper.SafeGetDouble(component, "properties", "y");

            return o;
        }


        /// <summary>
        /// Like parseFormvalue but without coordinates, so users keep their shape order.
        /// </summary>
        private JObject parseUser(BsonDocument component)
        {
            JObject o = new JObject();
            BsonDocument external = ParserHelper.SafeGetChild(component, "properties", "external");
            if (external != null)
            {
                String valueName = ParserHelper.SafeGetString(external, "title");
                o["id"] = ParserHelper.SafeGetId(external, "id");
                o["name"] = valueName;
            }
            return o;
        }

        /// <summary>
        /// Fills parentValue["items"] with the FlowFormValue shapes of the given child page, sorted
        /// by y. It returns true only if at least one was found. Null inputs or an exception return
        /// false and leave parentValue unchanged.
        /// </summary>
        private bool addSubvalues(BsonDocument pageWithValues, JObject parentValue)
        {

            try
            {
                if (pageWithValues != null && parentValue != null)
                {


                    List<JObject> tabList = new List<JObject>();
                    if (pageWithValues.Contains("shapes"))
                    {
                        IEnumerable<BsonDocument> groups = pageWithValues["shapes"].AsBsonArray.Cast<BsonDocument>();
                        foreach (BsonDocument child in groups)
                        {
                            JObject o = new JObject();

                            String shapeTypeGuid = ParserHelper.SafeGetString(child, "shapeTypeGuid");
                            String contentType = getContentType(shapeTypeGuid);

                            if (("FlowFormValue").Equals(contentType))
                            {
                                JObject formValue = parseFormvalue(child);
                                tabList.Add(formValue);
                            }

                        }
                    }

                    JArray tabs = new JArray();
                    // Add sorted values to JSON output list
                    foreach (JObject j in tabList.OrderBy(o => getXY(o, "y")))
                    {
                        tabs.Add(j);
                    }
                    deleteXY(tabs);
                    // Assigned even when empty, so a parent whose child page has no values still
                    // gets "items": [].
                    parentValue["items"] = tabs;
                    return tabs.Count > 0;
                }

            }
            catch (Exception e)
            {
                Common.Logging.Logger.Error("parseTab can add addSubvalues", e);
            }
            return false;

        }

                     /// <summary>
                     /// Builds a value list from the FlowFormValue shapes on the datasource's page,
                     /// in two forms. o holds a flat "items" array of values, each possibly with
                     /// its own "items". cascade holds "items" as an object keyed by parent id.
                     /// cascade is returned only when some value has sub-values; otherwise o is
                     /// returned. Null inputs give null, and exceptions are logged and give null.
                     /// </summary>
                     private JObject parseDataSource(ParserContext pc, BsonDocument pageWithTabs, BsonDocument tabShape)
        {
            try
            {
                bool subvaluesExist = false;

                JObject o = null;
                JObject cascade = null;
                if ( pageWithTabs != null && tabShape != null)                
                {
                    o = new JObject();                    
                    cascade = new JObject();                    

                    BsonDocument external = ParserHelper.SafeGetChild(tabShape, "properties", "external");
                    if (external != null)
                    {
                        o["id"] = ParserHelper.SafeGetString(external, "id");
                        o["title"] = ParserHelper.SafeGetString(external, "title");                        
                        
                        cascade["id"] = ParserHelper.SafeGetString(external, "id");
                        cascade["title"] = ParserHelper.SafeGetString(external, "title");
                        // This flag is what parseField checks to choose the cascade output over
                        // flat items.
                        cascade["isCascade"] = "true";
                        
                        
                        Console.WriteLine("------------------Tab:" + o["id"]);
                        Console.WriteLine("------------------Tab:" + o["title"]);                        
                    }
                    else
                    {
                        Console.WriteLine("Error: Found a datasource without external.");
                    }

                    List<JObject> valueList = new List<JObject>();

                    if (pageWithTabs.Contains("shapes"))
                    {
                        IEnumerable<BsonDocument> groups = pageWithTabs["shapes"].AsBsonArray.Cast<BsonDocument>();
                        foreach (BsonDocument child in groups)
                        {
                            JObject childo = new JObject();

                            String shapeTypeGuid = ParserHelper.SafeGetString(child, "shapeTypeGuid");
                            String contentType = getContentType(shapeTypeGuid);

                            if (("FlowFormValue").Equals(contentType))
                            {

                                String pageInstanceGuid = ParserHelper.SafeGetString(child, "pageInstanceGuid");
                                
                                JObject parentValue = parseFormvalue(child);
                                valueList.Add(parentValue);                                
                                
                                    // Each value may point to its own child page of sub-values.
                                    // When the lookup returns null, the value keeps no "items"
                                    // key.
                                    BsonDocument tabWithValues = pc.GetChild(pageInstanceGuid);
                                    if (tabWithValues != null)
                                    {
                                        if (addSubvalues(tabWithValues, parentValue))
                                        {
                                            subvaluesExist = true;
                                        }
                                    }
                            }

                        }
                    }

                    JArray values = new JArray();
                    // Add sorted values to JSON output list
                    foreach (JObject j in valueList.OrderBy(item => getXY(item, "y")))
                    {
                        values.Add(j);
                    }
                    deleteXY(values);
                    o["items"] = values;

                    
                    // Re-indexes the values by id. For example, values A (sub-values a1, a2) and B
                    // (sub-value b1) give {"A": [a1, a2], "B": [b1]}. Adding the same id twice
                    // throws, which the catch turns into a null result.
                    JObject results = new JObject();
                    foreach (JToken v in values)
                    {
                        String parentKey = v["id"].ToString();                        
                        results.Add(new JProperty(parentKey, v["items"]));
                    }
                    cascade["items"] = results;
                }
                
                if (subvaluesExist)
                {
                    return cascade;
                }
                return o;
            }
            catch (Exception e)
            {
                Common.Logging.Logger.Error("parseDataSource can not parse." + "", e);
                return null;
            }

        }

         /// <summary>
         /// Builds a user group: id and title from the external block, and a "users" list from the
         /// FlowFormValue shapes of the referenced page, each reduced to id and name by parseUser.
         /// </summary>
         private JObject parseGroup(ParserContext pc, BsonDocument pageWithTabs, BsonDocument groupShape)
        {
            try
            {
                

                JObject o = null;
                if (pageWithTabs != null && groupShape != null)
                {
                    o = new JObject();


                    BsonDocument external = ParserHelper.SafeGetChild(groupShape, "properties", "external");
                    if (external != null)
                    {
                        o["id"] = ParserHelper.SafeGetString(external, "id");
                        o["title"] = ParserHelper.SafeGetString(external, "title");
                    }
                    else
                    {
                        Console.WriteLine("Error: Found a group without external.");
                    }

                    JArray users = new JArray();
                    if (pageWithTabs.Contains("shapes"))
                    {
                        IEnumerable<BsonDocument> groups = pageWithTabs["shapes"].AsBsonArray.Cast<BsonDocument>();
                        foreach (BsonDocument child in groups)
                        {
                            JObject childo = new JObject();

                            String shapeTypeGuid = ParserHelper.SafeGetString(child, "shapeTypeGuid");
                            String contentType = getContentType(shapeTypeGuid);

                            if (("FlowFormValue").Equals(contentType))
                            {

                                String pageInstanceGuid = ParserHelper.SafeGetString(child, "pageInstanceGuid");


                                JObject user = parseUser(child);
                                users.Add(user);
                            }

                        }
                    }
                    deleteXY(users);
                    // Users keep the order their shapes appear in; this list is not sorted.
                    o["users"] = users;
                }
                return o;
            }
            catch (Exception e)
            {
                Common.Logging.Logger.Error("parseGroupSource can not parse." + "", e);
                return null;
            }
        }


 
        /// <summary>
        /// Removes layout coordinates from a single token. Tokens that are not objects, such as the
        /// script strings from parseFields, pass through unchanged.
        /// </summary>
        private void deleteXY(JToken jt)
        {
            JObject jo = jt as JObject;
            if (jo != null)
            {
                jo.Remove("x");
                jo.Remove("y");
            }
        }

        /// <summary>
        /// Chosen over the JToken overload whenever the argument's static type is JArray. It strips
        /// only the direct elements, leaving nested arrays such as a group's fields to their own
        /// calls.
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
