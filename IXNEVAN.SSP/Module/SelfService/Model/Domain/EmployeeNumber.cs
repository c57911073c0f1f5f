/*
 * Persisted counter record with a company and main role; EmployeeService increments Counter to
 * build employee numbers.
 */
using IXNEVAN.SSP.Model;

namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
    public class EmployeeNumber : BaseDomainEntity
	{
        public int Company { get; set; }
        public int MainRole { get; set; }
        public int Counter { get; set; }
    }
}
