/*
 * Contract that returns the MailReceiver entries matching both an event id and a service name.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Module.SelfService.Integration.Model;

namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    public interface IMailReceiverService
    {
        IEnumerable<MailReceiver> GetEmailByEventAndService(string eventId, string serviceName);
    }
}
