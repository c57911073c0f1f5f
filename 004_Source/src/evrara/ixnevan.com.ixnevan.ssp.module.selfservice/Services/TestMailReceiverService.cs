using System;
using System.Collections.Generic;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Common.Exceptions;
using IXNEVAN.SSP.Module.SelfService.Services.JavaScript;
using Newtonsoft.Json.Linq;
using IXNEVAN.SSP.Module.SelfService.Model.Interfaces;
using evohtmltopdf;
using IXNEVAN.SSP.Module.SelfService.Services.SharePoint;
using global::IXNEVAN.SSP.Module.SelfService.Integration.Model;

namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    public class TestMailReceiverService : IMailReceiverService
    {
        private const string CONST_MAIL_DATA =
            "\r\npayroll_done\tHR\t\tAnna Berg\t\tNewEmployee_HR_Notify\tCreate new employee\r\npayroll_done\tHR\t\tErik Lund\t\tNewEmployee_HR_Notify\tCreate new employee\r\nhr_done\tHR\tHR - Steg 1 - Text till Chef om komplettering av info\t\tchef\tNewEmployee_HR_ToManager\tCreate new employee\r\npayroll_done\tHR\tHR - Steg 2 - Text till växel\tVäxel\t\tNewEmployee_HR_ToExchange\tCreate new employee\r\npayroll_done\tHR\tHR - Steg 2 - Text till Unionen Habo\tUnionen Brisaviks Belysning\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\npayroll_done\tHR\tHR - Steg 2 -  Information till Unionen Åhus\tOlof Sten\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\npayroll_done\tHR\tHR - Steg 2 - Information till Unionen Bollebygd\tUnionen Retail\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\npayroll_done\tHR\tHR - Steg 2 -  Information till IF Metall Habo\tMetall\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\npayroll_done\tHR\tHR - Steg 2 - Information till IF Metall Åhus\tKarl Holm\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\npayroll_done\tHR\tHR - Steg 2 - Information till Ledarna Habo\tNils Ek\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\npayroll_done\tHR\tHR - Steg 2 - Information till Ekonomi\tLars Dahl\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\nregistration_done\tHR\tHR - Steg 2 - Registrering av kostnadsställe\tLars Dahl\t\tNewEmployee_HR_ToAccounting\tCreate new employee\r\nregistration_done\tHR\tHR - Steg 2 - Information till Lön\tMaria Ström\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\nregistration_done\tHR\tHR - Steg 2 - Information til Lön\tSara Vik\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\nregistration_done\tHR\tHR - Steg 2 - Information till Lön\tEmma Sjö\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\nregistration_done\tHR\tHR - Steg 2 - Information till HR \tIngrid Falk\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\nregistration_done\tHR\tHR - Steg 2 - Information till HR\tPer Ås\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\nregistration_done\tHR\tHR - Steg 2 - Information till HR\tKarin Bäck\t\tNewEmployee_HR_ToUnion\tCreate new employee\r\npayroll_done\tHR\tHR - Steg 4 - Välkomstmejl till nyanställd\t\tanställd, chef\tNewEmployee_HR_ToEmployee\tCreate new employee\r\naccount_created\tIT\tIT - Steg 1 Info about new user.\tITsupport\t\tNewEmployee_IT_OrderNotification\tCreate new employee\r\nit_done\tIT\tIT - Steg 2 Order Completed\t\tbeställare, chef\tNewEmployee_IT_OrderComplete\tCreate new employee\r\naccount_created\tIT\tIT - Steg 1 Info about new user\t\torders@customer.example; om utanför SE skall mailet gå till ansvarig IT-Kontakt\tNewEmployee_IT_OrderNotification\tCreate new employee\r\naccount_created\tIT\tIT - Steg 1 Info about new user\t\tservicedesk@vendor.example\tNewEmployee_IT_OrderNotification\tCreate new employee\r\naccount_created\tIT\tIT - Steg 1 Info about a new user\t\tbeställare, chef\tNewEmployee_IT_OrderNotification\tCreate new employee\r\naccount_created\tIT\tIT - Steg 1 Info about a new user\tMaria Ström\t\tNewEmployee_IT_OrderNotification\tCreate new employee\r\nregistration_done\tIT\tIT - Steg 1 Info about a new purchase order\t\torders@customer.example\tMail Template 1\tOrder equipment\r\nregistration_done\tIT\tIT - Steg 1 Info about new other/shared acoount\tITsupport\t\tMail Template 1\tCreate other account\r\nregistration_done\tIT\tIT - Steg 1 Info about new other/shared acoount\t\thelpdesk@vendor.example\tMail Template 1\tCreate other account\r\nregistration_done\tIT\tIT - Steg 1 Info about user ending employment\tITsupport\t\tMail Template 1\tEnd employment\r\nregistration_done\tIT\tIT - Steg 1 Info about user ending employment\t\thelpdesk@vendor.example\tMail Template 1\tEnd employment\r\nregistration_done\tIT\tIT - Steg 1 Info about user ending employment\t\torders@customer.example\tMail Template 1\tEnd employment\r\nregistration_done\tIT\tIT - Steg 1 Info about user Update Work\tITsupport\t\tMail Template 1\tUpdate work\r\nregistration_done\tIT\tIT - Steg 1 Info about user Update User Information\tITsupport\t\tMail Template 1\tUpdate work\r\nit_done\tIT\tIT - Steg 2 Order Completed\t\tbeställare, chef\tMail Template 1\tOrder equipment\r\npayroll_done\tHR\tHR - Steg 4 \t\tanställd, chef\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 4 - Information till Ekonomi\tLars Dahl\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 4 - Information till Ledarna Habo\tNils Ek\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 4 - Information till IF Metall Åhus\tKarl Holm\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 4 - Information till IF Metall Habo\tMetall\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 4 - Information till Unionen Bollebygd\tUnionen Retail\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 4 - Information till Unionen Åhus\tOlof Sten\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 4 - Text till Unionen Habo\tUnionen Brisaviks Belysning\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 2 - Text till växel\tVäxel\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 2 - Info till HR/LÖN\tPer Ås\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 2 - Info till HR/LÖN\tIngrid Falk\t\tMail Template 1\tEnd employment\r\nit_done\tIT\t\u200BIT - Steg 2 Order Completed\t\tbeställare, chef\tMail Template 1\tCreate other account\r\nit_done\tIT\tIT - Steg 2 Order Completed\t\tbeställare, chef\tMail Template 1\tEnd employment\r\nit_done\tIT\tIT - Steg 2 Order Completed\t\tbeställare, chef\tMail Template 1\tUpdate work\r\npayroll_done\tHR\tHR - Steg 2 - Info till HR/LÖN\tMaria Ström\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 2 - Info till HR/LÖN\tEmma Sjö\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 2 - Info till HR/LÖN\tSara Vik\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 2 - Info till HR/LÖN\tLena Ros\t\tMail Template 1\tEnd employment\r\npayroll_done\tHR\tHR - Steg 2 - Info till HR/LÖN\tKarin Bäck\t\tMail Template 1\tEnd employment\r\nregistration_done\tHR\tHR - Steg 1 - Mejl till mottagande chef\t\tny chef\tMail Template 1\tUpdate work\r\nregistration_done\tHR\tHR - Steg 1 - Mejl till HR\tIngrid Falk\t\tMail Template 1\tUpdate work\r\nregistration_done\tHR\tHR - Steg 1 - Mejl till LÖN\tMaria Ström\t\tMail Template 1\tUpdate work";

        private readonly List<MailReceiver> _mailReceivers;

        public TestMailReceiverService()
        {
            _mailReceivers = new List<MailReceiver>();
            string[] rows = CONST_MAIL_DATA.Replace("\n", "").Split('\r');
            foreach (string row in rows)
            {
                string[] cols = row.Split('\t');
                if (cols.Length < 5) { continue; }
                var mailReceiver = new MailReceiver();
                _mailReceivers.Add(mailReceiver);
            }
        }

        public IEnumerable<MailReceiver> GetEmailByEventAndService(string eventId, string serviceName)
        {
            return null;
        }
    }
}
