/*
 * Contract for mail logs stored as MailLog records. Records are saved, fetched by long id, deleted
 * with the SharePoint headers model, and sent events, and LogItem values can be listed by ticket.
 */
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Services;
using IXNEVAN.SSP.Model.Models;
using System.Collections.Generic;
using IXNEVAN.SSP.Common.Helpers;
using MongoDB.Bson;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    public interface IOldMailLogService
    {
        void DeleteMailLog(long mailLogId, SharePointHeadersModel getSpRequestInfo);
        void SendMailLogEvent(long mailLogId, string mailLogEvent);
        /// <summary>
        /// Returns a MailLog rather than nothing, unlike IMailLogService, whose save stores a
        /// LogItem under a ticket id.
        /// </summary>
        MailLog SaveMailLog(MailLog mailLog);
        MailLog GetMailLog(long id);
        List<LogItem> GetByTicketId(SharePointHeadersModel sharePointHeadersModel, long mailLogId);
    }


}
