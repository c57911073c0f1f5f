/*
 * Turns a mail request into an SMTP send plus mail-log entries, and replays a logged mail on
 * request. A create command gives a template whose recipients, subject and body are rendered by
 * the JavaScript helper against the command's JSON. Attachments are collected, and the result goes
 * to a child SMTP actor and then to a child log actor. A resend asks the log actor for a stored
 * entry and sends it again. Both children are created in PreStart, so both handlers depend on
 * PreStart having succeeded; if it failed, the null references throw inside the handlers' try
 * blocks and are only logged.
 */
using Akka.Actor;
using AkkaHelper;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Mail;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;
using IXNEVAN.SSP.Module.SelfService.Services.PdfGenerator;
using IXNEVAN.SSP.Services.Commands.Mail;
using System;
using System.Linq;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager;
using IXNEVAN.SSP.Module.SelfService.Services.JavaScript;
using Newtonsoft.Json.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Mail
{
    public class CreateMailMessageActor : ReceiveActor
    {
        public const string CONST_NAME = "CreateMailMessageActor";
        private readonly IMailAddressService _mailAddressService;
        private readonly IPdfGeneratorService _pdfGeneratorService;
        private readonly IActorFactoryService _actorFactoryService;
        private readonly IMailTemplateService _mailTemplateService;
        /// <summary>
        /// Assigned in PreStart rather than the constructor, because children must be created
        /// through the running actor's Context.
        /// </summary>
        private IActorRef _mailLogActor;
        private IActorRef _smtpSendMailActor;
        private readonly IJavaScriptService _javaScriptService;
        public CreateMailMessageActor(IActorFactoryService actorFactoryService,
                                      IJavaScriptService javaScriptService,
                                      IMailTemplateService mailTemplateService,
                                      IMailAddressService mailAddressService,
                                      IPdfGeneratorService pdfGeneratorService)
        {
            Logger.Info(Self.Path.Name + ": CreateMailMessageActor created");
            // A failure while registering the handlers is logged but not rethrown, so the actor
            // would start without the handlers registered after the failing line.
            try
            {
                _pdfGeneratorService = pdfGeneratorService;

                _actorFactoryService = actorFactoryService;

                _mailTemplateService = mailTemplateService;
                _mailAddressService = mailAddressService;
                _javaScriptService = javaScriptService;

                Receive<CreateMailMessageCommand2>(cmd => OnNewReceive(cmd));
                Receive<ResendMailMessageCommand2>(cmd => OnNewResend(cmd));

            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in CreateMailMessageActor", ex);
            }
        }



        /// <summary>
        /// When the rendered body contains the marker text, the result is a single PDF built from
        /// the checklist template, and any listed attachments are ignored. Otherwise each
        /// attachment id is queried from the file manager. A query can yield several files, and
        /// queries whose status is not OK are skipped. The result is null when attachments is null,
        /// and an empty array when none resolve.
        /// </summary>
        private Tuple<string,byte[]> [] ProcessAttachments(
            CreateMailMessageCommand2 topCmd,
            string body, long ticketId,
            string[] attachments)
        {
            if (body.Contains("Se bifogad fil"))
            {
                // The PDF source is the static checklist HTML, rendered against the original
                // command JSON rather than against the mail body.
                string html = JavaScriptHelper.ProcessBody(_javaScriptService, lfExport.pdfTemplate, topCmd.Json);
                var pdfBytes = _pdfGeneratorService.generatePdfFromHtml(html);  
                return new Tuple<string, byte[]>[] { new Tuple<string, byte[]>("Svar checklista.pdf", pdfBytes) };
            }

            if (attachments != null)
            {
                var files = new System.Collections.Generic.List<Tuple<string, byte[]>>();
                foreach (string _attachment in attachments)
                {
                    // AskSync blocks this actor until the file manager replies, once per
                    // attachment id in turn.
                    QueryFileResult result = ActorSystemRefs.FileManager.AskSync<QueryFileResult>(new QueryFileCmd(_attachment, true));
                    if (result.Status == QueryFileResult.StatusEnum.OK)
                    {
                        files.AddRange(result.QueryResult.Select(f => new Tuple<string, byte[]>(f.Name, f.Data)));
                    }
                }
                return files.ToArray();
            }
            return null;
        }


    private void OnNewReceive(CreateMailMessageCommand2 cmd)
        {
            Logger.Debug(Self.Path.Name + ": OnReceive CreateMailMessageCommand");
            try
            {
                Logger.Debug("About to send mail");
                Model.MailTemplate template = cmd.MailReceiver.MailTemplate;
                // A receiver without a template is dropped silently: nothing is sent and nothing
                // is logged.
                if (template == null) return;
                String from = template.From;

                Logger.Debug("about to process to");
                // A single receiver expression can expand to several addresses, and all of them go
                // into the same message.
                String[] to = JavaScriptHelper.ProcessTo(_javaScriptService, cmd.MailReceiver.To, cmd.Json);
                String subject = "";
                String body = "";
                Logger.Debug("about to process subject");
                subject = JavaScriptHelper.ProcessSubject(_javaScriptService, cmd.MailReceiver.MailTemplate.Subject, cmd.Json);

                Logger.Debug("about to process body");
                body = JavaScriptHelper.ProcessBody(_javaScriptService, cmd.MailReceiver.MailTemplate.Body, cmd.Json);

                Logger.Debug("subject and body done");

                Logger.Debug(Self.Path.Name + ": Mail from:" + from + "to: " + subject);
                var mydata = this.ProcessAttachments(cmd, body, cmd.TicketId, cmd.MailReceiver.Attachments);

                Logger.Debug("sending to _smtpSendMailActor: " + to);
                // Fire-and-forget: the log entry below is written whether or not SMTP delivery
                // later succeeds.
                _smtpSendMailActor.Tell(new SendSmtpMailCommand(
                    from,
                    to,
                    subject,
                    body,cmd.testMode,
                    mydata
                   ), ActorRefs.NoSender);
                
                // The log gets the same resolved recipients, subject and body, but not the
                // attachments.
                _mailLogActor.Tell(new CreateMailLogCommand(
                    cmd.ProcessGuid,
                    from,
                    to,
                    subject,
                    body,
                    cmd.TicketId, cmd.testMode
                ), ActorRefs.NoSender);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in CreateMailMessageCommand2", ex);
            }
        }

        private void OnNewResend(ResendMailMessageCommand2 cmd)
        {

            try
            {
                // Blocks until the log actor replies. If that actor answers with Status.Failure,
                // the call throws and the catch below logs it, so no mail is sent.
                var lgItem = _mailLogActor.AskSync<IXNEVAN.SSP.Module.SelfService.Model.Domain.MailLog>(new GetMailLogCommand(cmd.TicketId, cmd.LogId));

                // A resend goes to one stored recipient, uses the stored HTML body and test-mode
                // flag, and carries no attachments.
                _smtpSendMailActor.Tell(new SendSmtpMailCommand(
                    lgItem.From,
                    new[] { lgItem.To },
                    lgItem.Subject,
                    lgItem.HtmlBody,
                    lgItem.testMode,
                    null
                   ), ActorRefs.NoSender);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in ResendMailMessageCommand2", ex);
            }
        }


        protected override void PreStart()
        {
            Logger.Info(Self.Path.Name + ": CreateMailMessageActor started");
            try
            {
                // The children get names derived from this actor's path name, so two instances
                // with different names do not clash within one parent.
                _mailLogActor = _actorFactoryService.CreateActor<MailLogActor>(Context, Self.Path.Name + "_MailLogActor");
                _smtpSendMailActor = _actorFactoryService.CreateActor<SmtpSendMailActor>(Context, Self.Path.Name + "_SmtpSendMailActor");
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in PreStart", ex);
            }
        }



    }
}
