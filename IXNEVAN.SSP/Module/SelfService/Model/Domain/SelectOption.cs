/*
 * Persisted option for a select list: display text, name, value, and a Sort integer for ordering.
 */
using IXNEVAN.SSP.Model;

namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
    public class SelectOption : BaseDomainEntity
    {
        public int Id { get; set; }

        public string Text { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public int Sort { get; set; }
    }
}
