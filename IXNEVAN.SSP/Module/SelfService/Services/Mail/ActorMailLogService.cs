using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using AkkaHelper;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Model.Models;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager;

namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    /// <summary>
    /// The mail log in the ticket's log (LogManagerActor).
    /// </summary>
    public class ActorMailLogService : IMailLogService
    {
        public virtual void DeleteMailLog(long mailLogId, SharePointHeadersModel getSpRequestInfo)
        {
        }

        public virtual void SendMailLogEvent(long mailLogId, string mailLogEvent)
        {
        }

        public virtual void SaveMailLog(long ticketId, LogItem logItem)
        {
            // Fire-and-forget: the caller gets no confirmation that the log entry was stored.
            ActorSystemRefs.LogManager.Tell(new InsertLogCmd(ticketId, logItem), ActorRefs.NoSender);
        }

        public virtual LogItem GetLogItem(long ticketId, int logId)
        {
            // Null when no entry with that log id exists.
            return QueryLog(ticketId, logId).FirstOrDefault();
        }

        public virtual List<LogItem> GetByTicketId(SharePointHeadersModel sharePointHeadersModel, long ticketId)
        {
            return QueryLog(ticketId, null);
        }

        private List<LogItem> QueryLog(long ticketId, int? logId)
        {
            // Blocks the calling thread until the log manager answers.
            var query = StaticAkkaHelper.AskSync<QueryLogResult>(ActorSystemRefs.LogManager, new QueryLogCmd(ticketId, logId));

            // Any status other than OK gives an empty list, the same result as having no entries.
            if (QueryLogResult.StatusEnum.OK == query.Status)
                return query.QueryResult;
            return new List<LogItem>();
        }
    }
}
