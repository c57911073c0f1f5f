/*
 * Handles process mail notifications for a ticket. The activity's optional condition is evaluated
 * against the ticket's stored JSON. If the condition holds, one mail request per listed user goes
 * to a child create-mail actor, and the activity may also grant that user read or write access to
 * the ticket. Resend commands are forwarded unchanged to the same child. The child is created in
 * PreStart, so both handlers depend on PreStart having succeeded.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Mail;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Mail;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager;

using IXNEVAN.SSP.Module.SelfService.Integration.Model;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using System;
using System.Configuration;

using IXNEVAN.SSP.Common;

using IXNEVAN.SSP.Module.SelfService.Services.JavaScript;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Mail
{
    /// <summary>
    /// Listens to MailNotificationCommand and creates mail messages by sending them to CreateMailMessageActor
    /// </summary>
    public class MailNotificationProcessor : ReceiveActor
    {
        public const string CONST_NAME = "MailNotificationProcessor";
        private readonly IActorFactoryService _actorFactoryService;
        private readonly IMailReceiverService _mailReceiverService;
        private IActorRef _createMailMessageActor;
        private readonly ITicketService _ticketService;
        private readonly IJavaScriptService _javaScriptService;
        
        /// <summary>
        /// Fallback sender address, used unless the "SmtpFrom" app setting is present and
        /// non-empty.
        /// </summary>
        private string SmtpFrom = "selfservice@mailhost.example";
        /// <summary>
        /// Set from the "Domain" app setting and used to turn recipients into account names when
        /// granting permissions.
        /// </summary>
        private string domain = "";

        public MailNotificationProcessor(IActorFactoryService actorFactoryService,
                                    IMailReceiverService mailReceiverService,
                                    IJavaScriptService javaScriptService,
                                    ITicketService ticketService)
        {
            try
            {
                string SmtpFromAD = ConfigurationManager.AppSettings["SmtpFrom"];
                if (!String.IsNullOrEmpty(SmtpFromAD))
                {
                    this.SmtpFrom = SmtpFromAD;
                }

                domain = ConfigurationManager.AppSettings["Domain"];
                
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in MailNotificationProcessor constructor", ex);
            }

            // These assignments and the handler registrations are outside the try, so they run
            // even if reading configuration throws.
            _actorFactoryService = actorFactoryService;
            _mailReceiverService = mailReceiverService;
            _ticketService = ticketService;
            _javaScriptService = javaScriptService;
            Receive<MailNotificationCommand>(cmd => NewOnReceive(cmd));
            Receive<ResendMailMessageCommand2>(cmd => OnResendMailMessageCommand2(cmd));
        }

        private void OnResendMailMessageCommand2(ResendMailMessageCommand2 cmd)
        {
            // Forwarded unchanged; the child fetches the logged mail and sends it again.
            _createMailMessageActor.Tell(cmd);
        }

        private void NewOnReceive(MailNotificationCommand mailNotificationCmd)
        {
            try
            {
                Logger.Debug(Self.Path.Name + ": OnReceive MailNotificationCommand");
                
                // With no condition, the notification always proceeds.
                bool cond = true;
                if (!string.IsNullOrEmpty(mailNotificationCmd.Activity.condition))
                {
                    // The condition runs against the ticket's stored JSON, fetched fresh here, not
                    // against the JSON carried in the command, which is used for mail rendering.
                    var ticket = _ticketService.GetTicket(null, mailNotificationCmd.TicketId);
                    string json = ticket.Json;
                    cond = _javaScriptService.ExecuteStatement<bool>(json, null, mailNotificationCmd.Activity.condition, true);
                }

                if (cond)
                {
                    // The whole loop is inside one try, so an exception for one user skips mail
                    // and permissions for every later user.
                    foreach (string _to in mailNotificationCmd.Activity.users)
                    {


                        // A new template is built for each user so that no message shares mutable
                        // template state with another.
                        MailTemplate template = new MailTemplate();


                        // If the activity body contains "{inherit}" anywhere, the parent's body
                        // replaces it completely; the placeholder is not substituted inside the
                        // text.
                        if (mailNotificationCmd.Activity.body.Contains("{inherit}"))
                        {
                            template.Body = mailNotificationCmd.Parent.body;
                        }
                        else
                        {
                            template.Body = mailNotificationCmd.Activity.body;
                        }

                        template.Subject = mailNotificationCmd.Activity.subject;
                        if (string.IsNullOrEmpty(template.Subject))
                        {
                            // An empty or null subject falls back to the activity title.
                            template.Subject = mailNotificationCmd.Activity.title;
                        }
                        template.From = SmtpFrom;
                        template.Name = "from process";


                        MailReceiver messageTo = new MailReceiver()
                        {
                            To = _to,
                            MailTemplate = template,
                        };

                        // A null or empty attachment list leaves Attachments unset, which makes
                        // the create-mail actor's attachment step return null.
                        if (mailNotificationCmd.Activity.Attachments != null && mailNotificationCmd.Activity.Attachments.Count > 0)
                        {
                            messageTo.Attachments = mailNotificationCmd.Activity.Attachments.ToArray();
                        }

                        Logger.Debug(Self.Path.Name + ": CreateMailMessageCommand2 sent to:" + messageTo.To);
                        _createMailMessageActor.Tell(new CreateMailMessageCommand2(
                                mailNotificationCmd.Activity.guid,
                                mailNotificationCmd.TicketId,
                                mailNotificationCmd.Json,
                                messageTo,
                                mailNotificationCmd.testMode));
                      

                        // The permission text is trimmed and then compared without regard to case.
                        // For example, " Write " grants Write, and any other value, including
                        // null, grants nothing.
                        string permission = mailNotificationCmd.Activity.permission == null ? null : mailNotificationCmd.Activity.permission.Trim();
                        Logger.Debug(Self.Path.Name + ": OnReceive MailNotificationCommand permission"+permission+" user: " + _to);
                        Permission.PermissionEnum addPermission = Permission.PermissionEnum.None;
                        if ("read".Equals(permission, StringComparison.CurrentCultureIgnoreCase))
                        {
                            addPermission = Permission.PermissionEnum.Read;
                        }
                        if ("write".Equals(permission, StringComparison.CurrentCultureIgnoreCase))
                        {
                            addPermission = Permission.PermissionEnum.Write;
                        }
                        if (addPermission != Permission.PermissionEnum.None)
                        {
                            // The raw user expression is rendered again against the command JSON,
                            // because one entry can expand to several recipients. Each recipient
                            // gets the permission.
                            String[] toLlist = JavaScriptHelper.ProcessTo(_javaScriptService, _to, mailNotificationCmd.Json);
                            foreach (string sendTo in toLlist)
                            {
                                // The directory helper maps each rendered recipient to a username
                                // in the configured domain before the grant.
                                String sendToFixed = ActiveDirectoryHelper.ensureUsername(domain, sendTo);
                                Logger.Debug(Self.Path.Name + ": OnReceive MailNotificationCommand Adding read to " + sendToFixed);

                                    // Fire-and-forget: a failed grant does not affect the mail
                                    // that was already queued.
                                    ActorSystemRefs.PermissionsManager.Tell(new AddPermissionCmd(sendToFixed, "ticket", mailNotificationCmd.TicketId, addPermission), ActorRefs.NoSender);

                            }
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in MailNotificationProcessor MailNotificationCommand", ex);
            }
        }

        protected override void PreStart()
        {
            try
            {
                // For example, an actor named X gets a child named "X_CreateMailMessageActor". If
                // creation fails, the field stays null and both handlers fail.
                _createMailMessageActor = _actorFactoryService.CreateActor<CreateMailMessageActor>(Context, Self.Path.Name + "_CreateMailMessageActor");
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in MailNotificationProcessor PreStart", ex);
            }
        }

    }
}
