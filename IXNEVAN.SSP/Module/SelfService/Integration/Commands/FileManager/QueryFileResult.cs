/*
 * Returns a file query outcome: a status and a list of QueryFile entries, each with id, name,
 * extension, url and optional byte content.
 */
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager
{
    public class QueryFileResult
    {
        /// <summary>
        /// The list is stored as given and may be null or empty; Status separates an empty OK
        /// result from an Error.
        /// </summary>
        public QueryFileResult(List<QueryFile> queryResult, StatusEnum status)
        {
            QueryResult = queryResult;
            Status = status;

        }

        public List<QueryFile> QueryResult { get; set; }


        public StatusEnum Status { get; set; }
        public enum StatusEnum
        {
            OK,
            Error
        };

        /// <summary>
        /// The extension argument is stored in Extenstion, so readers and serializers must use that
        /// property name.
        /// </summary>
        public class QueryFile
        {
            public QueryFile(string id, string name, string extension, string url, byte[] data)
            {
                Id = id;
                Url = url;
                this.Data = data;
                Name = name;
                Extenstion = extension;
            }

            public string Name { get; set; }
            public string Extenstion { get; set; }
            public string Id { get; set; }
            public string Url { get; set; }
            public byte[] Data { get; set; }
        }
    }
}
