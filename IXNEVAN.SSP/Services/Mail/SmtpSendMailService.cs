/*
 * Implements ISendMailService over SMTP with System.Net.Mail. The constructor reads two
 * appSettings: SmtpAddress names the server host, and SmtpForceTo, when set, replaces every
 * recipient list with that one address. The synchronous Send converts plain-text bodies to HTML
 * line breaks and logs failures. SendAsync sends the body unchanged and accepts a null sender.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using IXNEVAN.SSP.Common.Logging;

namespace IXNEVAN.SSP.Services.Mail
{
    public class SmtpSendMailService : ISendMailService
    {
        private string smtpServer = null;
        private string forceTo = null;

        /// <summary>
        /// Missing or empty settings leave the fields null, which selects the defaults used below.
        /// </summary>
        public SmtpSendMailService()
        {
            var smtpAddress = ConfigurationManager.AppSettings["SmtpAddress"];
            if (!string.IsNullOrEmpty(smtpAddress))
            {
                this.smtpServer = smtpAddress;
            }
            var smtpForceTo = ConfigurationManager.AppSettings["SmtpForceTo"];
            if (!string.IsNullOrEmpty(smtpForceTo))
            {
                this.forceTo = smtpForceTo;
            }

        }

        public void Send(string from, string[] to, string subject, string body)
        {
            var fromAddress = new MailAddress(from);
            Send(fromAddress, to, subject, body);
        }

        public void Send(MailAddress from, string[] to, string subject, string body)
        {

            // A body without a <p> tag is treated as plain text: 'a\r\nb' becomes 'a<br/>b'.
            if (body.IndexOf("<p>") == -1)
            {
                body = body.Replace("\r", "");
                body = body.Replace("\n", "<br/>");
            }


            try
            {
                var mailMessage = new MailMessage
                {
                    Subject = subject,
                    Body = body,
                    IsBodyHtml = true,
                    From = from
                };

                // When SmtpForceTo is set, the to array is ignored.
                if (!string.IsNullOrEmpty(forceTo))
                {
                    mailMessage.To.Add(this.forceTo);
                }
                else
                {
                    foreach (var r in to)
                    {
                        mailMessage.To.Add(r);
                    }
                }

                // Without SmtpAddress, the parameterless SmtpClient takes its host from the
                // application's mail configuration.
                var client = smtpServer == null ? new SmtpClient() : new SmtpClient(smtpServer);

                client.Send(mailMessage);

            }
            catch (Exception ex)
            {
                Logger.Error("Unhandled exception in SmtpSendMailService", ex);
                throw;
            }

        }

        public Task SendAsync(MailAddress from, string[] to, string subject, string body)
        {
            var mailMessage = new MailMessage
            {
                Subject = subject,
                Body = body,
                IsBodyHtml = true
            };

            // A null sender leaves From unset, so the sender comes from the mail configuration, if
            // one is given there.
            if (from != null)
                mailMessage.From = from;

            // With SmtpForceTo set, only that address is added; otherwise each entry of to is
            // added.
            if (!string.IsNullOrEmpty(forceTo))
                mailMessage.To.Add(this.forceTo);
            else
                foreach (var r in to)
                    mailMessage.To.Add(r);

            var client = smtpServer == null ? new SmtpClient() : new SmtpClient(smtpServer);
            // Invalid addresses throw above, synchronously, before any task exists. Only failures
            // during sending fault the returned task.
            return client.SendMailAsync(mailMessage);
        }
    }
}
