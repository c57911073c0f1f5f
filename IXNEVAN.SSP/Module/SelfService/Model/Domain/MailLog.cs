/*
 * Persisted record of one mail: the ticket, process guid, category, addresses, subject, HTML and
 * text bodies, a MailLogStatusEnum status and an integer testMode value.
 */
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using System;

namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
    public class MailLog : BaseDomainEntity
    {
        public int id { get; set; }

        public string category { get; set; }

        /// <summary>
        /// Spelled TickeId, as in Task; queries and mappings must use this exact name.
        /// </summary>
        public Int64 TickeId { get; set; }

        public string From { get; set; }

        public string To { get; set; }

        public string Cc { get; set; }

        public string Subject { get; set; }

        public string HtmlBody { get; set; }

        public string TextBody { get; set; }

        public string ProcessGuid { get; set; }

        public MailLogStatusEnum Status { get; set; }
        public int testMode { get; set; }
    }
}
