/*
 * Describes a file lookup, either by numeric id plus a second string id or by url, with a flag for
 * including the file data.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager
{
    public class QueryFileCmd
    {
        public QueryFileCmd(long id, Boolean includeData, String id2)
        {
            Id = id;
            Id2 = id2;
            IncludeData = includeData;
          
        }
        /// <summary>
        /// Leaves Id, Id2 and TicketId null; neither constructor sets TicketId.
        /// </summary>
        public QueryFileCmd(string url, Boolean includeData)
        {
            Url = url;
            IncludeData = includeData;

        }

        public long? Id { get; set; }
        public String Id2 { get; set; }
        public long? TicketId { get; set; }
        public string Url { get; set; }
        public Boolean IncludeData { get; set; }
    }
}
