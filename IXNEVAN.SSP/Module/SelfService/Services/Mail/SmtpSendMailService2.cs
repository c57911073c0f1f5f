/*
 * Sends HTML mail over SMTP using settings read from appSettings when the service is constructed.
 * Send checks two switches and then hands off to sendWithSMTP, which builds the message, can
 * redirect every recipient to one forced address, and asks makeSMTPClient for a client shaped by
 * which settings are present. A message without a single non-empty recipient is built but never
 * sent.
 */
using IXNEVAN.SSP.Common.Logging;
using System;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Configuration;
using IXNEVAN.SSP.Module.SelfService.Services.Workflow;
using System.IO;

namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    public class SmtpSendMailService2 : ISmtpSendMailService2
    {
        public string smtpServer = null;
        public string smtpUsername = null;
        public string smtpPassword = null;
        public string forceTo = null;
        public string apiKey = null;
        public string disable = null;
        public string help = null;

        /// <summary>
        /// Settings are read only here, so changes to appSettings after construction do not reach
        /// an existing instance.
        /// </summary>
        public SmtpSendMailService2()
        {
            smtpServer = ConfigurationManager.AppSettings["SmtpAddress"];
            forceTo = ConfigurationManager.AppSettings["SmtpForceTo"];
            apiKey = ConfigurationManager.AppSettings["SendGridApiKey"];
            disable = ConfigurationManager.AppSettings["SmtpDisable"];
            smtpUsername = ConfigurationManager.AppSettings["SmtpUsername"];
            smtpPassword = ConfigurationManager.AppSettings["SmtpPassword"];
        }

        public void Send(string from, string[] to, string subject, string body, int testMode, Tuple<string, byte[]>[] attachments = null)
        {
            // The comparison is exact and case-sensitive, so "True" does not disable sending, and
            // a missing setting leaves disable null with sending on.
            if ("true".Equals(disable)) return;
            // Any non-zero testMode, negative included, skips sending without logging anything.
            if (testMode != 0) return;
            
            sendWithSMTP(from, to, subject, body, attachments);
        }

        private SmtpClient makeSMTPClient()
        {
            // With no server configured, the parameterless SmtpClient takes its host and port from
            // the application's mail settings section.
            if (string.IsNullOrEmpty(smtpServer))
            {
                help = "popp";
                return new SmtpClient();
            }
            // A server without a username uses the default port and no explicit credentials; with
            // a username, port 25 is set and the username and password are attached.
            if (string.IsNullOrEmpty(smtpUsername))
            {
                help = "nopp";
                return new SmtpClient(smtpServer);
            }

            
            help = "japp";
            var client = new SmtpClient(smtpServer, Convert.ToInt32(25));
            var credentials = new NetworkCredential(smtpUsername, smtpPassword);
            client.Credentials = credentials;
            return client;
        }

        private void sendWithSMTP(string fromString, string[] toArray, string subject, string body, Tuple<string, byte[]>[] attachments)
        {
            int numTos = 0;
            // A non-null forceTo replaces all recipients even when it is empty: a forceTo of ""
            // yields {""}, which the loop skips, leaving numTos at 0 so nothing is sent.
            toArray = forceTo != null ? new string[] { forceTo } : toArray;
            body = ParserHelper.SafeConvertTextToHtml(body);
            // MailAddress throws on a null or malformed sender before any recipient is looked at.
            var fromAddress = new MailAddress(fromString);

            var mail = new MailMessage()
            {
                Subject = subject,
                Body = body,
                IsBodyHtml = true,
                From = fromAddress
            };

            foreach (string to in toArray)
            {
                if (string.IsNullOrEmpty(to))
                    continue;
                // MailAddressCollection.Add with a string also accepts comma-separated addresses,
                // while numTos counts each array entry once.
                mail.To.Add(to);
                numTos++;
            }

            if (attachments != null)
            {
                foreach (var attachment in attachments)
                {
                    // Each attachment goes out as application/octet-stream, named by Item1 and
                    // holding the bytes of Item2.
                    ContentType ct = new ContentType();
                    ct.MediaType = MediaTypeNames.Application.Octet;
                    ct.Name = attachment.Item1;
                    mail.Attachments.Add(new Attachment(new MemoryStream(attachment.Item2), ct));
                }
            }

            var smtpClient = makeSMTPClient();
            // numTos counts only non-empty entries, and when it is zero the message is dropped
            // without an error.
            if (numTos > 0)
            {
                Logger.Info("Sending mail from: " + mail.From.ToString());
                Logger.Info("Sending mail subject: " + mail.Subject);
                foreach (MailAddress to in mail.To)
                {
                    Logger.Info("Sending mail to: " + to.ToString());
                }
                Logger.Info("Sending mail subject: " + mail.Subject);
                smtpClient.Send(mail);
            }
        }
    }
}
