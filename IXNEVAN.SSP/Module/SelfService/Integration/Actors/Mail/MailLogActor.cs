/*
 * Stores a log record for each recipient of a sent mail and returns stored records on request.
 * Create commands are split per recipient, and recipient values that do not look like mail
 * addresses are resolved to an address through Active Directory before saving. Get requests are
 * answered to the sender with either the record or a failure status, so blocking callers get a
 * reply either way.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;
using IXNEVAN.SSP.Services.Commands.Mail;
using System;
using System.Configuration;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Mail
{
    public class MailLogActor : ReceiveActor
    {
        public const string CONST_NAME = "MailLogActor";
        private readonly IMailLogService _mailLogService;
        /// <summary>
        /// Replaced in the constructor by the "Domain" app setting, which is null if the key is
        /// missing.
        /// </summary>
        private string domain = "IXNEVAN";


        public MailLogActor(IMailLogService mailLogService)
        {
            _mailLogService = mailLogService;
            domain = ConfigurationManager.AppSettings["Domain"];

            Receive<CreateMailLogCommand>(cmd => OnReceive(cmd));
            Receive<GetMailLogCommand>(cmd => OnReceiveGet(cmd));
        }

        private string convertToEmail(string str)
        {
            if (!str.Contains("@") || !str.Contains("."))
            {
                ActiveDirectoryUser user = ActiveDirectoryHelper.GetUser(domain, str);
                if (user != null)
                {
                    return user.Email;
                }
            }
            return str;
        }

        private void OnReceive(CreateMailLogCommand cmd)
        {
            try
            {                


                // One record is saved per recipient. An exception stops the loop, so recipients
                // after the failing one get no record.
                foreach (string _to in cmd.To)
                {

                    var logItem = new Integration.Commands.LogManager.LogItem(
                    "mail",
                    cmd.ProcessGuid,
                    new
                    {
                        ProcessGuid = "",
                        From = cmd.From,
                        Body = cmd.Body,
                        Subject = cmd.Subject,
                        Json = cmd.Body,
                        TicketId = cmd.TicketId,
                        To = convertToEmail(_to),
                        message = "Mail sent to " + _to
                    });
                    _mailLogService.SaveMailLog(cmd.TicketId, logItem);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in MailLogActor OnReceive", ex);
            }
        }

        private void OnReceiveGet(GetMailLogCommand cmd)
        {
            try
            {
                LogItem res = _mailLogService.GetLogItem(cmd.TicketId, cmd.LogId);
                Sender.Tell(res, Self);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in MailLogActor GetMailLogCommand", ex);
                // Replying with a failure lets an AskSync caller raise the exception instead of
                // waiting for a timeout.
                Sender.Tell(new Status.Failure(ex), Self);
            }
        }

    }
}
