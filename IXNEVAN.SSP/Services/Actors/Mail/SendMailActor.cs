/*
 * Handles SendMailCommand messages. It builds an optional sender address, starts an asynchronous
 * send through the injected ISendMailService and, when that task ends, pipes a MailSentResponse
 * back to whoever sent the command. The handler does not wait for the send, so the reply arrives
 * later from the continuation.
 */
using Akka.Actor;
using Akka.Util.Internal;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Services.Commands.Mail;
using IXNEVAN.SSP.Services.Mail;
using System;
using System.Net.Mail;
using System.Threading.Tasks;

namespace IXNEVAN.SSP.Services.Actors.Mail
{
    public class SendMailActor : ReceiveActor
    {
        public const string CONST_NAME = "SendMailActor";
        private readonly ISendMailService _sendMailService;

        public SendMailActor(ISendMailService sendMailService)
        {
            _sendMailService = sendMailService;
            Receive<SendMailCommand>(cmd => OnReceive(cmd));
        }

        private void OnReceive(SendMailCommand cmd)
        {
            Logger.Debug(Self.Path.Name + ": OnReceive SendMailCommand");
            // Sender and Self are captured here because the continuation runs after this handler
            // has returned. By then the actor's Sender no longer refers to this command's sender.
            var sender = Sender;
            var self = Self;

            // An empty or null From leaves the address null, and the mail service then decides the
            // sender.
            MailAddress mailAddress = null;
            if (!string.IsNullOrEmpty(cmd.From)) { 
                mailAddress =  new MailAddress(cmd.From, cmd.DisplayName);    
            }
            _sendMailService.SendAsync(mailAddress, cmd.To, cmd.Subject, cmd.Body)
            .ContinueWith(task =>
            {
                var response = new MailSentResponse();

                // A canceled task matches neither case, so the reply then has Success false and no
                // Exception.
                switch (task.Status)
                {
                    case TaskStatus.RanToCompletion:
                        Logger.Debug(self.Path.Name + ": Successfully sent mail to '{0}'.", cmd.To.Join(","));
                        response.Success = true;
                        break;
                    case TaskStatus.Faulted:
                        Logger.Error(self.Path.Name + ": Error sending mail.", task.Exception);
                        // The task's exception is an AggregateException, and its inner exception
                        // is the one the send raised.
                        response.Exception = task.Exception.InnerException;
                        break;
                }
                return response;
            }).PipeTo(sender);
        }

        public class MailSentResponse
        {
            public bool Success { get; set; }
            public Exception Exception { get; set; }
        }
    }
}
