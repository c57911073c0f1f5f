/*
 * Looks up mail templates by name in a dictionary that the constructor creates empty, so every
 * lookup on a new instance returns null. Two of the three message constants carry a {caseNumber}
 * placeholder.
 */
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Model;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    public class TestMailTemplateService : IMailTemplateService
    {
        private const string CONST_NEW_EMPLOYEE_ORDER_CONFIRMATION = "Brisavik Self Service have recieved your order(Insert Case Number)and will notify you when your order is ready to be picked up. IT need at least ten working days before delivery . Equipment orders outside Sweden is managed by your local IT-Contact";
        private const string CONST_NEW_EMPLOYEE_ORDER_NOTIFICATION = "{caseNumber} A new employee has been added. Please click on the case number for further info.";
        private const string CONST_NEW_EMPLOYEE_ORDER_COMPLETE = "Your order{caseNumber} and User Name is now available for pick up at Brisavik Group IT Habo or your local IT-Contact.";
        /// <summary>
        /// Created with the default string comparer, so template names match case-sensitively.
        /// </summary>
        private readonly Dictionary<string, MailTemplate> _mailTemplates;

        public TestMailTemplateService()
        {
            _mailTemplates = new Dictionary<string, MailTemplate>();
        }

        public MailTemplate FindByName(string name)
        {
            // ContainsKey throws ArgumentNullException for a null name, while an unknown name
            // returns null rather than throwing.
            return _mailTemplates.ContainsKey(name) ? _mailTemplates[name] : null;
        }
    }
}
