/*
 * Plain data holder for a mail message's sender, subject and body, with only the default
 * constructor.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.IMAPManager
{
    public class Email
    {
        public string From
        {
            get;
            set;
        }

        public string Subject
        {
            get;
            set;
        }

        public string Body
        {
            get;
            set;
        }
    }
}
