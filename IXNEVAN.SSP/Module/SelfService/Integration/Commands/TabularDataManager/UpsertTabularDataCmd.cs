/*
 * Inserts or updates one row in a named tabular collection, given an object id and a property
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager
{
    public class UpsertTabularDataCmd
    {
        /// <summary>
        /// AutoCommit defaults to true unless the caller passes false.
        /// </summary>
        public UpsertTabularDataCmd(string collection, object id, Dictionary<string, Object> properties, bool autoCommit=true)
        {
            Id = id;
            Collection = collection;
            Properties = properties;
            AutoCommit = autoCommit;
          
        }
        public bool AutoCommit { get; set; }
        public object Id { get; set; }

        public Dictionary<string, Object> Properties { get; set; }
        public String Collection { get; set; }
    }
}
