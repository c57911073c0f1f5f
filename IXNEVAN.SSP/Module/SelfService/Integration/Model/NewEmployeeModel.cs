/*
 * Carries a new employee's first and last name.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Model
{
    public class NewEmployeeModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
