/*
 * Normalises a mail's recipient list and passes the whole message to the SMTP mail service in one
 * call. Values that look like addresses are cleaned up, and other values are resolved as directory
 * account names in the configured domain.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Services.Commands.Mail;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;
using System;
using System.Configuration;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Mail
{
  public class SmtpSendMailActor : ReceiveActor
    {
        public const string CONST_NAME = "SmtpSendMailActor";
        private readonly ISmtpSendMailService2 _mailService;
        private string domain = "IXNEVAN";

        public SmtpSendMailActor(ISmtpSendMailService2 mailService)
        {
            Logger.Info("SmtpSendMailActor created");
            try
            {
                // The "Domain" app setting replaces the default and is null if the key is missing.
                domain = ConfigurationManager.AppSettings["Domain"];
                _mailService = mailService;

                Receive<SendSmtpMailCommand>(cmd => OnReceive(cmd));
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in SmtpSendMailActor", ex);
            }
        }

        private void OnReceive(SendSmtpMailCommand cmd)
        {
            try
            {
                // The output array keeps the input's length and positions, so recipient i maps to
                // slot i even when it cannot be resolved.
                string[] _To = new string[cmd.To.Length];
                for (int jj=0;jj< cmd.To.Length;jj++ ) {
                    if (cmd.To[jj].Contains("@") && cmd.To[jj].Contains("."))
                    {
                        Logger.Info(Self.Path.Name + ": Sending smtp mail to: " + cmd.To[jj]);
                        string _toSingle = cmd.To[jj].Trim().Replace("'", "");
                        _To[jj] = _toSingle;
                    }
                    else
                    {
                        // Trimming and quote removal are not applied to the lookup value.
                        ActiveDirectoryUser user = ActiveDirectoryHelper.GetUser(domain, cmd.To[jj]);
                        if (user != null)
                        {
                            _To[jj] = user.Email;
                        }
                        else
                        {
                            // An unresolved account leaves an empty string in its slot instead of
                            // being removed, and it is still passed to Send.
                            _To[jj] = "";
                        }
                    }
                }

                _mailService.Send(cmd.From, _To, cmd.Subject, cmd.Body, cmd.testMode, cmd.Attachments);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in SmtpSendMailActor", ex);
            }
        }
    }  
}
