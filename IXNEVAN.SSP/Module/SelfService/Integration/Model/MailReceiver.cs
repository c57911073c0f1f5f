/*
 * Groups one recipient address and an attachment list with the mail template to send them.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Model
{
    public class MailReceiver
    {
        public string To { get; set; }
        public string[] Attachments { get; set; }
        public MailTemplate MailTemplate { get; set; }
    }
}
