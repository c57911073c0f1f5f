/*
 * Names a tabular data collection to clear; only the collection name is carried.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager
{
    public class ClearTabularDataCmd
    {
        public ClearTabularDataCmd(string collection)
        {
            Collection = collection;
          
        }
        public String Collection { get; set; }
    }
}
