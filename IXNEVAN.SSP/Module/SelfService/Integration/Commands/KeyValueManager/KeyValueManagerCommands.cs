/*
 * Upsert and lookup messages for a key-value store keyed by string; QueryKeyValueResult returns
 * one item and a status that includes NotFound.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.KeyValueManager
{
    // insert or update (upsert
    public class UpsertKeyValueCmd
    {
        public UpsertKeyValueCmd(string key, dynamic properties)
        {
            // The item is built here, so its Created time is when the command is made, not when it
            // is stored.
            Item = new KeyValueItem(properties);
            Key = key;
        }

        public KeyValueItem Item { get; set; }
        public string Key { get; set; }
    }
    // query
    public class QueryKeyValueCmd
    {
        public QueryKeyValueCmd(string key)
        {
            Key = key;
        }
        public string Key { get; set; }
    }
    // query result
    public class QueryKeyValueResult
    {
        public enum StatusEnum { OK, NotFound, Error }
        public QueryKeyValueResult(KeyValueItem queryResult, StatusEnum status)
        {
            QueryResult = queryResult;
            Status = status;
        }
        public KeyValueItem QueryResult { get; set; }
        public StatusEnum Status { get; set; }
    }
}
