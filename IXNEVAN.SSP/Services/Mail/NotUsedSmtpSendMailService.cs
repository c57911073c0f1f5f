/*
 * Sends HTML mail over SMTP, using a server address and an override recipient read once from app
 * settings in the constructor. The string-sender overload wraps the address and hands off to the
 * synchronous send, which converts the body text to HTML and logs and rethrows failures. The async
 * send skips both and leaves From unset when it is null.
 */
using System.Configuration;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Common.Logging;

namespace IXNEVAN.SSP.Services.Mail
{
    public class NotUsedSmtpSendMailService : ISendMailService
    {
        /// <summary>
        /// Stays null when SmtpAddress is missing or empty, so sends fall back to the parameterless
        /// SmtpClient.
        /// </summary>
        private string smtpServer;
        /// <summary>
        /// When set, this one address replaces every passed recipient.
        /// </summary>
        private string forceTo;

        public NotUsedSmtpSendMailService()
        {
            // The local shadows the field; only non-empty values are copied, so an empty setting
            // counts as unset.
            var smtpServer = ConfigurationManager.AppSettings["SmtpAddress"];
            if (!string.IsNullOrEmpty(smtpServer))
                this.smtpServer = smtpServer;

            var sendTo = ConfigurationManager.AppSettings["SmtpForceTo"];
            if (!string.IsNullOrEmpty(sendTo))
                forceTo = sendTo;
        }

        public void Send(string from, string[] to, string subject, string body)
        {
            var fromAddress = new MailAddress(from);
            Send(fromAddress, to, subject, body);
        }

        public void Send(MailAddress from, string[] to, string subject, string body)
        {
            // Runs before the try, so a failure here is not logged.
            body = HtmlHelper.ConvertTextToHtml(body);
            try
            {
                var mail = new MailMessage
                {
                    Subject = subject, 
                    Body = body, 
                    IsBodyHtml = true, 
                    From = from
                };

                if (forceTo != null)
                {
                    mail.To.Add(forceTo);
                }
                else
                {
                    // With no override set, a null array throws here and is logged and rethrown.
                    foreach (var recipient in to)
                    {
                        mail.To.Add(recipient);
                    }
                }

                var smtpClient = smtpServer == null
                    ? new SmtpClient() 
                    : new SmtpClient(smtpServer);

                smtpClient.Send(mail);
            }
            catch (System.Exception ex)
            {
                Logger.Error("Unhandled exception in SmtpSendMailService", ex);
                // Rethrows with the original stack trace.
                throw;
            }

        }

        public Task SendAsync(MailAddress from, string[] to, string subject, string body)
        {
            // The subject is round-tripped from UTF-8 bytes through windows-1252; characters
            // missing from that encoding get the encoder's fallback.
            var asciiSubject = Encoding.UTF8.GetBytes(subject);
            
            var asciiFinal = Encoding.Convert(Encoding.UTF8, Encoding.GetEncoding("windows-1252"), asciiSubject);
            var subjectStr = Encoding.GetEncoding("windows-1252").GetString(asciiFinal);
            
            var mail = new MailMessage
            {
                Subject = subjectStr,
                Body = body,
                IsBodyHtml = true
            };

            if (from != null)
                mail.From = from;

            if (forceTo != null)
            {
                mail.To.Add(forceTo);
            }
            else
            {
                foreach (var recipient in to)
                {
                    mail.To.Add(recipient);
                }
            }

            var smtpClient = smtpServer == null
                ? new SmtpClient()
                : new SmtpClient(smtpServer);
            // Returned without awaiting, so send errors reach the caller's await unlogged.
            return smtpClient.SendMailAsync(mail);
        }
    }
}
