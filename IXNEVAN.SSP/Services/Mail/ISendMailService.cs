/*
 * Defines the mail-sending contract: one asynchronous send, plus two synchronous sends that take
 * the sender either as a MailAddress or as a string.
 */
using System.Net.Mail;
using System.Threading.Tasks;

namespace IXNEVAN.SSP.Services.Mail
{
    public interface ISendMailService
    {
        Task SendAsync(MailAddress from, string[] to, string subject, string body);
        void Send(MailAddress from, string[] to, string subject, string body);
        void Send(string from, string[] to, string subject, string body); 
    }
}
