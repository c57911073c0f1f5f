/*
 * Implements ISendMailService by writing mail into a SharePoint list named maillog instead of
 * sending it directly. Each recipient gets one list item holding subject, body, recipient and
 * sender. The asynchronous send runs the synchronous one on a thread-pool task, and the string
 * overload converts the sender to a MailAddress first.
 */
using System;
using System.Net.Mail;
using System.Threading.Tasks;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Data.Interfaces;
using Microsoft.SharePoint.Client;

namespace IXNEVAN.SSP.Services.Mail
{
    public class SharePointListSendMailService : ISendMailService
    {
        private readonly ISharePointContext _sharePointContext;

        public SharePointListSendMailService(ISharePointContext sharePointContext)
        {
            _sharePointContext = sharePointContext;
        }

        public Task SendAsync(MailAddress from, string[] to, string subject, string body)
        {
            // Exceptions thrown by Send fault the returned task rather than reaching the caller
            // directly.
            return Task.Run(() => Send(from, to, subject, body));
        }

        public void Send(string from, string[] to, string subject, string body)
        {
            // MailAddress throws on a null, empty or malformed sender.
            var fromAddress = new MailAddress(from);
            Send(fromAddress, to, subject, body);
        }

        public void Send(MailAddress from, string[] to, string subject, string body)
        {
            foreach (var r in to)
            {
                try
                {
                    // Each recipient opens its own client context, so every item is written in its
                    // own round trip.
                    using (var sharePointClientContext = _sharePointContext.GetContext())
                    {
                        sharePointClientContext.Load(sharePointClientContext.Web);
                        sharePointClientContext.ExecuteQuery();

                        var list = sharePointClientContext.Web.Lists.GetByTitle("maillog");

                        var itemCreateInfo = new ListItemCreationInformation();
                        var listItem = list.AddItem(itemCreateInfo);

                        listItem["Title"] = subject;
                        listItem["body"] = body;
                        listItem["to"] = r;
                        listItem["from"] = from;

                        listItem.Update();

                        // Update only queues the change; this ExecuteQuery sends the new item to
                        // the server.
                        sharePointClientContext.ExecuteQuery();

                        sharePointClientContext.Load(listItem);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged and rethrown, which ends the loop. Items for earlier
                    // recipients stay in the list, and later recipients are not written.
                    Logger.Error("Unhandled exception in SharePointListSendMailService", ex);
                    throw;
                }
            }
        }
    }
}
