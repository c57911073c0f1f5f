/*
 * Wraps one tabular row with its id, its property dictionary and its local creation time.
 */
using System;
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager
{
    public class TabularDataItem
    {
        
        public object Id;

        public TabularDataItem(object id, Dictionary<string, Object> properties)
        {
           

            Id = id; 
            Properties = properties;
            if (Properties != null)
            {
                // Adds the id under the key "id" only when that key is absent, so an existing "id"
                // value is kept even if it differs. This changes the caller's dictionary, and a
                // null dictionary is skipped.
                if (!Properties.ContainsKey("id"))
                    Properties.Add("id", id);
            }
            Created = DateTime.Now;
        }
        public Dictionary<string, Object> Properties { get; set; }
        public DateTime Created { get; set; }

    }
}
