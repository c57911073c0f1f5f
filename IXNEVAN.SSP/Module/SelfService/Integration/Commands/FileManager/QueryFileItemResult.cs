/*
 * Reply to a file query in one of two shapes: a single file's name, extension and bytes, or a list
 * of string results.
 */
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager
{
    public class QueryFileItemResult
    {
        public QueryFileItemResult(string name, string extension, byte[] binaryData, StatusEnum status)
        {
            Name = name;
            Extension = extension;
            BinaryData = binaryData;
            Status = status;
        }

        /// <summary>
        /// List form, in which Name, Extension and BinaryData stay null.
        /// </summary>
        public QueryFileItemResult(List<string> queryResult, StatusEnum status)
        {
            QueryResult = queryResult;
            Status = status;
        }

        public byte[] BinaryData { get; set; }

        public string Name { get; set; }

        public string Extension { get; set; }

        public List<string> QueryResult { get; set; }

        public StatusEnum Status { get; set; }

        /// <summary>
        /// Id, Id2, TicketId, Url and IncludeData are set by neither constructor; they keep null or
        /// false until a caller assigns them.
        /// </summary>
        public long? Id { get; set; }

        public string Id2 { get; set; }

        public long? TicketId { get; set; }

        public string Url { get; set; }

        public bool IncludeData { get; set; }

        /// <summary>
        /// Error is 1 and NotFound is 2 here, the reverse of LoadBlobResult and the other result
        /// types in this module.
        /// </summary>
        public enum StatusEnum
        {
            OK = 0,
            Error = 1,
            NotFound = 2
        }
    }

}
