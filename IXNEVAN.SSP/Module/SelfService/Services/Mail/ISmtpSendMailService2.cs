/*
 * Contract that sends one email to several recipients with an int test mode. Attachments are
 * optional string and byte array pairs and default to null, so callers can leave them out.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Mail;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Services.Mail;


namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    public interface ISmtpSendMailService2
    {
        void Send(string from, string[] to, string subject, string body, int testMode, Tuple<string, byte[]>[] attachments = null);
    }

}
