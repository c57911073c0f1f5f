/*
 * Messages for per-ticket logs: callers wrap a category, a process identifier and properties in a
 * LogItem, send it with InsertLogCmd under a ticket id, read logs back with QueryLogCmd and clear
 * a ticket's logs with DeleteAllLogsCmd.
 */
using System;
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager
{
    public class LogItem
    {
        public LogItem(string category, string processGuid, Object properties)
        {
            Properties = properties;
            Category = category;
            Created = DateTime.Now;
            ProcessGuid = processGuid;
        }
        public Object Properties { get; set; }

        public string Category { get; set; }

        public DateTime Created { get; set; }
        /// <summary>
        /// The constructor does not set Id, so it stays 0 until someone assigns it.
        /// </summary>
        public int Id { get; set; }
        public string ProcessGuid { get; set; }
    }
    // insert
    public class InsertLogCmd
    {
        public InsertLogCmd(long ticketId, LogItem log)
        {
            LogItem = log;
            TicketId = ticketId;
        }

        public LogItem LogItem { get; set; }
        public long TicketId { get; set; }
    }

    // query
    public class QueryLogCmd
    {
        /// <summary>
        /// logId defaults to null, so QueryLogCmd(5) carries TicketId 5 and LogId null;
        /// QueryLogResult returns a list in both cases.
        /// </summary>
        public QueryLogCmd(long ticketId, int? logId = null)
        {
            TicketId = ticketId;
            LogId = logId;
        }
        public long TicketId { get; set; }
        public int? LogId { get; set; }
    }
    // query result
    public class QueryLogResult
    {
        public enum StatusEnum { OK, Error }
        public QueryLogResult(List<LogItem> queryResult, StatusEnum status)
        {
            QueryResult = queryResult;
            Status = status;
        }
        public List<LogItem> QueryResult { get; set; }
        public StatusEnum Status { get; set; }
    }
    // delete
    public class DeleteAllLogsCmd
    {
        public DeleteAllLogsCmd(long ticketId)
        {
            TicketId = ticketId;
        }
        public long TicketId { get; set; }
    }

}
