/*
 * Message carrying the subject and body of a received mail message, both set in the constructor.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.ExchangeMailManager
{
    public class MessageReceivedCmd
    {
        public MessageReceivedCmd(string subject, string body)
        {
            Subject = subject;
            Body = body;
        }

        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
