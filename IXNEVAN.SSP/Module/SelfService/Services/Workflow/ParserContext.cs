/*
 * Indexes one page's documents from a BSON array by their guid field and keeps the first one as
 * Top, so GetChild can return a document for a guid string.
 */
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using System;
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Services.Workflow
{
    public class ParserContext
    {
        public String PageId { get; set; }
        public Dictionary<String, BsonDocument> dict = null;
        public BsonDocument Top = null;
        /// <summary>
        /// Every element must be a document with a guid, a repeated guid makes Dictionary.Add
        /// throw, and an empty array leaves Top null.
        /// </summary>
        public ParserContext(String pageId, BsonArray array)
        {
            PageId = pageId;
            dict = new Dictionary<String, BsonDocument>();
            foreach (BsonValue value in array)
            {
                BsonDocument doc = value.AsBsonDocument;
                if (Top == null) Top = doc;
                dict.Add(doc.GetValue("guid").ToString(), doc);
            }
        }

        /// <summary>
        /// Checks each stored document's string guid in turn, and returns null for an empty guid,
        /// for no match, or for any exception, which is printed to the console.
        /// </summary>
        public BsonDocument GetChild(String guid)
        {
            if (String.IsNullOrEmpty(guid))
                return null;

            try
            {
                foreach (BsonDocument doc in dict.Values)
                {
                    if (doc.Contains("guid"))
                    {
                        if (guid.Equals(doc.GetValue("guid").AsString))
                        {
                            return doc;
                        }
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return null;
            }

        }
    }
}
