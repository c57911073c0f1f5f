/*
 * Contract that looks up mail addresses by a name and returns them as a list of strings.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autofac;
using Dapper;
using IXNEVAN.SSP.Module.SelfService.Integration.Model;

namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    public interface IMailAddressService
    {
        List<string> FindByName(string name);
    }
}
