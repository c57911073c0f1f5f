/*
 * Carries one mail request to SendMailActor: recipients, subject, body, and an optional sender
 * address and display name.
 */
using System.Net.Mail;

namespace IXNEVAN.SSP.Services.Commands.Mail
{
    public class SendMailCommand
    {
        /// <summary>
        /// Constructors that omit the sender leave From and DisplayName null. The actor treats that
        /// as having no explicit sender.
        /// </summary>
        public SendMailCommand(string[] to, string subject, string body)
        {
            To = to;
            Subject = subject;
            Body = body;
        }

        public SendMailCommand(string from, string[] to, string subject, string body)
        {
            From = from;
            To = to;
            Subject = subject;
            Body = body;
        }

        public SendMailCommand(string from, string displayName, string[] to, string subject, string body)
            
        {
            From = from;
            DisplayName = displayName;
            To = to;
            Subject = subject;
            Body = body;
        }

        public string From { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Every recipient in this array gets the same subject and body.
        /// </summary>
        public string[] To { get; set; }
        public string Subject { get; set;}
        public string Body { get; set;}
    }
}
