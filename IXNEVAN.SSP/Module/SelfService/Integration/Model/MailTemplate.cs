/*
 * Holds a named mail template: the sender, subject and body text for outgoing mail.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Model
{
    public class MailTemplate
    {
        public string Name { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
