/*
 * Contract for mail log entries kept per ticket. Entries are saved and fetched as LogItem values
 * by ticket id, and deleted by mail log id with the SharePoint headers model.
 */
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Model.Models;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    public interface IMailLogService
    {
        void DeleteMailLog(long mailLogId, SharePointHeadersModel getSpRequestInfo);
        void SendMailLogEvent(long mailLogId, string mailLogEvent);
        /// <summary>
        /// Saving takes the ticket id and the LogItem separately, and nothing is returned.
        /// </summary>
        void SaveMailLog(long ticketId, LogItem logItem);
        /// <summary>
        /// One entry is addressed by the pair of a long ticket id and an int log id.
        /// </summary>
        LogItem GetLogItem(long ticketId, int logId);
        List<LogItem> GetByTicketId(SharePointHeadersModel sharePointHeadersModel, long mailLogId);
    }
}
