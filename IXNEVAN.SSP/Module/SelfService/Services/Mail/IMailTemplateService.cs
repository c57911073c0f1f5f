/*
 * Contract that looks up one MailTemplate by its name.
 */
using System.ComponentModel.Composition;
using Dapper;
using IXNEVAN.SSP.Module.SelfService.Integration.Model;

namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    public interface IMailTemplateService
    {
        MailTemplate FindByName(string name);
    }
}
