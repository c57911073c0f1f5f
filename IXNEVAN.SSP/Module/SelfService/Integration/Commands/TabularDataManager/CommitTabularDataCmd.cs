/*
 * Names the tabular data collection to commit, carrying nothing but the collection name.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager
{
    public class CommitTabularDataCmd
    {
        public CommitTabularDataCmd(string collection)
        {
            Collection = collection;
          
        }
        public String Collection { get; set; }
    }
}
