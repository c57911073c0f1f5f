/*
 * Builds an employee number from a company prefix digit followed by a four-digit counter. The
 * branches are checked in order and the first match wins. For example, companyParam 3 with
 * mainRole 2 and location 9 reaches the location test first and gets prefix 2.
 */
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Index;
using System;
using System.Data.Entity;
using System.Linq.Expressions;

namespace IXNEVAN.SSP.Module.SelfService.Services.EmployeeService
{
	public class EmployeeService : IEmployeeService {
		public EmployeeService() { }

		public int GenerateEmployeeNumber(int companyParam, int mainRole, int location, int typeOfEmployment)
		{
			// Default prefix for any companyParam not matched below; companyParam 4 also gives 6.
			var company = 6;

			if (companyParam == 1) {
				company = 1;
			} else if (companyParam == 3 && mainRole == 1) {
				// KonsultsJSON
				company = 1;
			} else if (companyParam == 2) {
				company = 2;
			} else if (companyParam == 3 && location == 9) {
				// Skyddsombud
				company = 2;
			} else if (companyParam == 3 && typeOfEmployment == 9) {
				//Sommarjobb
				company = 3;
			} else if (companyParam == 3 && mainRole == 2) {
				// 91xxx is Anställningskontrakt
				company = 4;
			} else if (companyParam == 5) {
				company = 5;
			} else if (companyParam == 4) {
				company = 6;
			}

			EmployeeNumber employeeNumber = null;

			if (employeeNumber == null) {
				employeeNumber = new EmployeeNumber() {
					Company = company,
					MainRole = 9,
					Counter = 0
				};
			}

			employeeNumber.Counter += 1;

			// The counter is zero-padded to four digits after the prefix, so prefix 2 and counter
			// 1 give "20001", returned as 20001.
			return Convert.ToInt32(String.Format("{0}{1}", company, employeeNumber.Counter.ToString("0000")));
		}
	}
}
