/*
 * Sends internal-error emails through an ISmtpSendMailService2, which it resolves from the shared
 * Autofac container on every call, so the container must already be built. The two static methods
 * use the same fixed sender but different fixed recipients. One wraps the message in restart
 * instructions and the other sends the message as it is.
 */
using System.Linq;
using Autofac;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;

namespace IXNEVAN.SSP.Module.SelfService.Helpers
{
    public class ServiceDeskHelper
    {
        public static void InformServiceDesk(string msg)
        {
            var emailService = AutofacHelper.Container.Resolve<ISmtpSendMailService2>();
            string from = "selfservice@company.example";
            string[] to = { "servicedesk@company.example" };
            string subject = "Internal error in SelfService";
            // The body's line breaks come only from the br tags, and msg is appended last, after
            // the instructions.
            string body = @"
Internal error in SelfService. Please restart the IIS site<br/>
Remote desktop to appserver.example<br/>
Open Internet Information Services (IIS) Manager<br/>
Find the 'SelfServiceAPi' site and then select 'Manage Web Site -> Restart'<br/><br/><br/>
Error message:" + msg;
            // The final 0 is the testMode argument of Send.
            emailService.Send(from, to, subject, body, 0);
        }

        public static void InformIXNEVAN(string msg)
        {
            var emailService = AutofacHelper.Container.Resolve<ISmtpSendMailService2>();
            string from = "selfservice@company.example";
            string[] to = { "support@vendor.example" };
            string subject = "internal error in SelfService";
            string body = msg;
            emailService.Send(from, to, subject, body, 0);

        }
    }
}
