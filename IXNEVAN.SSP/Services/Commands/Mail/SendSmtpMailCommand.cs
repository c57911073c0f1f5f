/*
 * Message describing an SMTP mail to send. It has no ticket or process identifier, but it can
 * carry attachments. Three constructors cover an optional sender and an optional display name. In
 * each one the attachment array is optional and defaults to null.
 */
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;
using System;
using System.Linq;

namespace IXNEVAN.SSP.Services.Commands.Mail
{
    public class SendSmtpMailCommand
    {
        /// <summary>
        /// From and DisplayName remain null. Attachments is null unless passed, so a consumer must
        /// treat null as meaning no attachments.
        /// </summary>
        public SendSmtpMailCommand(string[] to, string subject, string body, int testMode, Tuple<string, byte[]>[] attachments = null)
        {
            Attachments = attachments;
            To = to;
            Subject = subject;
            Body = body;
            this.testMode = testMode;
        }

        public SendSmtpMailCommand(string from, string[] to, string subject, string body, int testMode, Tuple<string, byte[]>[] attachments = null)
        {
            Attachments = attachments;
            From = from;
            To = to;
            Subject = subject;
            Body = body;
            this.testMode = testMode;
        }

        /// <summary>
        /// The only constructor that sets every property.
        /// </summary>
        public SendSmtpMailCommand(string from, string displayName, string[] to, string subject, string body, int testMode, Tuple<string, byte[]>[] attachments = null)
        {
            Attachments = attachments;
            From = from;
            DisplayName = displayName;
            To = to;
            Subject = subject;
            Body = body;
            this.testMode = testMode;
        }

        public string From { get; set; }
        public int testMode { get; set; }
        public string DisplayName { get; set; }
        public string[] To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Each entry pairs a string with a byte array. The entries are stored as given, with no
        /// check for null entries.
        /// </summary>
        public Tuple<string, byte[]>[] Attachments { get; set; }
    }


}
