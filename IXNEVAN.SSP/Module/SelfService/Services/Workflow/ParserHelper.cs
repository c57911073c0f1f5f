/*
 * Static helpers read values from BSON documents and put them into JSON objects or WPF geometry
 * types, returning null, 0 or the origin when a key is missing. The Add methods read through
 * SafeGetString and write only non-empty strings, and SafeGetRect is built on SafeGetDouble.
 */
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using System;

namespace IXNEVAN.SSP.Module.SelfService.Services.Workflow
{
    public class ParserHelper
    {
       

        /// <summary>
        /// Drops every carriage return and turns each line feed into a br tag, so "a\r\nb" becomes
        /// "a&lt;br/&gt;b"; a null s throws.
        /// </summary>
        public static String UnsafeConvertTextToHtml(String s)
        {
            s = s.Replace("\r", ""); // \r => 
            s = s.Replace("\n", "<br/>"); // \n =><br/>
            return s;
        }
        /// <summary>
        /// Returns null as it is, and leaves text that already contains a &lt;p&gt; tag unchanged;
        /// any other text gets the same line-break conversion.
        /// </summary>
        public static String SafeConvertTextToHtml(String s)
        {
            if (s == null)
                return s;
            else
            {
                if (s.IndexOf("<p>") == -1)
                {
                    s = s.Replace("\r", ""); // \r => 
                    s = s.Replace("\n", "<br/>"); // \n =><br/>
                }
                return s;
            }
        }

        /// <summary>
        /// The sub-document under key gives the centre in x and y. For example, x=10, y=20, width=4
        /// and height=6 give a rectangle at (8,17) that is 4 by 6; missing values count as 0.
        /// </summary>
        public static System.Windows.Rect SafeGetRect(BsonDocument o, String key)
        {
            double x = SafeGetDouble(o, key, "x");
            double y = SafeGetDouble(o, key, "y");
            double width = SafeGetDouble(o, key, "width");
            double height = SafeGetDouble(o, key, "height");
            System.Windows.Point point = new System.Windows.Point(x-width/2, y-height/2);
            System.Windows.Size size = new System.Windows.Size(width, height);
            System.Windows.Rect r = new System.Windows.Rect(point, size);

            return r;
        }

        /// <summary>
        /// Both x and y must be present, otherwise this returns the origin.
        /// </summary>
        public static System.Windows.Point SafeGetPoint(JObject j)
        {
            if(j.GetValue("x")!=null && j.GetValue("y") !=null)
            {
                return new System.Windows.Point(j.GetValue("x").Value<double>(), j.GetValue("y").Value<double>());
            }
            return new System.Windows.Point(0,0);
        }

        /// <summary>
        /// Only an Int32 under key1.key2 is converted, so a double, a string or a missing key all
        /// give 0; a key1 value that is not a document throws.
        /// </summary>
        public static Double SafeGetDouble(BsonDocument o, String key1, String key2)
        {
            if (o.Contains(key1))
            {
                BsonDocument o1 = o.GetValue(key1).AsBsonDocument;
                if (o1.Contains(key2))
                {
                    BsonValue v1 = o1.GetValue(key2);
                    if (v1.IsInt32)
                    {
                        return Convert.ToDouble(v1.AsInt32);
                    }
                }
            }
            return 0;
        }


        /// <summary>
        /// Returns null when either key is missing, and throws when the value found is not a
        /// document.
        /// </summary>
        public static BsonDocument SafeGetChild(BsonDocument o, String key1, String key2)
        {
            if (o.Contains(key1))
            {
                BsonDocument o1 = o.GetValue(key1).AsBsonDocument;
                if (o1.Contains(key2))
                {
                    return o1.GetValue(key2).AsBsonDocument;
                }
            }
            return null;
        }

        public static BsonDocument SafeGetChild(BsonDocument o, String key1)
        {
            if (o.Contains(key1))
            {
                return o.GetValue(key1).AsBsonDocument;
            }
            return null;
        }

        /// <summary>
        /// Writes only when the source holds a non-empty string, so otherwise any existing
        /// destination value stays.
        /// </summary>
        public static void SafeAddString(BsonDocument source, JObject destination, String key)
        {
            String s = SafeGetString(source, key);
            if (!String.IsNullOrEmpty(s)) {
                destination[key] = s;
            }
        }

        /*Try to convert to integer*/
        public static void SafeAddStringOrBool(BsonDocument source, JObject destination, String key)
        {
            String s = SafeGetString(source, key);
            if (!String.IsNullOrEmpty(s))
            {
                // "True" or "false" in any case become JSON booleans, "42" becomes an integer, and
                // any other string is copied as text.
                if("true".Equals(s, StringComparison.CurrentCultureIgnoreCase))
                {
                    destination[key] = true;
                } else if ("false".Equals(s, StringComparison.CurrentCultureIgnoreCase)) 
                {
                    destination[key] = false;
                }
                else
                {
                    int i;
                    if(int.TryParse(s, out i))
                    {
                        destination[key] = i;
                    }
                    else
                    {
                        destination[key] = s;
                    }
                }
        }
    }

        public static void SafeAddString(BsonDocument source, JObject destination, String sourceKey, String destinationKey)
        {
            String s = SafeGetString(source, sourceKey);
            if (!String.IsNullOrEmpty(s))
            {
                destination[destinationKey] = s;
            }
        }

        /// <summary>
        /// A missing key or any value that is not a string, such as a number or a boolean, gives
        /// null.
        /// </summary>
        public static String SafeGetString(BsonDocument o, String key)
        {
            if (o.Contains(key))
            {
                BsonValue v = o.GetValue(key);
                if (v.IsString)
                {
                    return v.AsString;
                }
            }
            return null;
        }

        /// <summary>
        /// A string that parses as an int becomes a long, so "007" gives 7, while other strings
        /// stay text.
        /// </summary>
        public static JToken SafeGetId(BsonDocument o, String key)
        {
            if (o.Contains(key))
            {
                BsonValue v = o.GetValue(key);
                if (v.IsString)
                {
                    int i;
                    if (int.TryParse(v.AsString, out i))
                    {
                        return new JValue((long)i);
                    }
                    else
                    {
                        return new JValue(v.AsString);
                    }
                }
            }
            return null;
        }

    }
}
