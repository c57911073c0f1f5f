/*
 * Messages for an index store addressed by collection name: an upsert sends an IndexItem, a query
 * sends an IndexQuery and gets back a QueryIndexResult, and a delete names one entry by id.
 */
using System.Collections.Generic;
using IXNEVAN.SSP.Module.SelfService.Model.Index;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager
{
    // insert or update (upsert
    public class UpsertIndexCmd
    {
        public UpsertIndexCmd(string collection, IndexItem item)
        {
            Item = item;
            Collection = collection;
        }

        public IndexItem Item { get; set; }
        public string Collection { get; set; }
    }
    // query
    public class QueryIndexCmd
    {
        public QueryIndexCmd(string collection, IndexQuery query)
        {
            Query = query;
            Collection = collection;
        }
        public IndexQuery Query { get; set; }
        public string Collection { get; set; }
    }
    // query result
    public class QueryIndexResult
    {
        public enum StatusEnum { OK, Error }
        public QueryIndexResult(List<object> queryResult, StatusEnum status)
        {
            QueryResult = queryResult;
            Status = status;
        }
        /// <summary>
        /// Rows come back as plain objects, and StatusEnum offers only OK and Error, with no
        /// NotFound case like the load results have.
        /// </summary>
        public List<object> QueryResult { get; set; }
        public StatusEnum Status { get; set; }
    }
    // delete
    public class DeleteIndexCmd
    {
        public DeleteIndexCmd(string collection, long id)
        {
            Collection = collection;
            Id = id;
        }
        /// <summary>
        /// The id is a long here while IndexItem.Id is an object, so a delete needs the stored id
        /// as a long.
        /// </summary>
        public long Id { get; set; }
        public string Collection { get; set; }
    }
}
