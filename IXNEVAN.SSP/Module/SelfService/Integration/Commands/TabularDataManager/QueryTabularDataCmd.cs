/*
 * Runs an IndexQuery against a named tabular collection; the query object is held as passed and
 * not checked here.
 */
using IXNEVAN.SSP.Module.SelfService.Model.Index;
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager
{
    public class QueryTabularDataCmd
    {
        public QueryTabularDataCmd(string collection, IndexQuery query)
        {
            Query = query;
            Collection = collection;
        }
        public IndexQuery Query { get; set; }
        public String Collection { get; set; }
    }
}
