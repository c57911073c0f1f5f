/*
 * Contract that produces an int employee number from four int inputs: company, main role, location
 * and type of employment.
 */
using System.ComponentModel.Composition;
using Akka.Util;
using Dapper;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Services.EmployeeService
{
    public interface IEmployeeService
    {
        int GenerateEmployeeNumber(int companyParam, int mainRole, int location, int typeOfEmployment);
    }
}
