/*
 * Holds the fixed option texts that OptionListMock turns into option lists. Each entry's position
 * in its array becomes its option id, so the first entry gets id 0.
 */
namespace IXNEVAN.SSP.Services
{
    public static class Lists
    {
        /// <summary>
        /// Index 0 of most arrays is a prompt such as 'Choose title...', which therefore gets id 0.
        /// creditcards has no prompt, so 'No card' is id 0.
        /// </summary>
        public static readonly string[] titles = new[]{"Choose title...", "Accounting Assistant", "Accounting Manager", "Administrator", "Art Director", "Assembler", "BI/Sharepoint Specialist", "Business Area Director", "Business Controller", "Category Manager"};
        /// <summary>
        /// Sweden comes right after the prompt and gets id 1, ahead of the alphabetical rest.
        /// </summary>
        public static readonly string[] countries = new[]{"Choose country...", "Sweden", "Afghanistan", "Akrotiri", "Albania", "Algeria", "American Samoa", "Andorra", "Angola", "Anguilla", "Antarctica", "Antigua and Barbuda", "Argentina", "Armenia", "Aruba", "Ashmore and Cartier Islands", "Australia", "Austria", "Azerbaijan", "Bangladesh", "Belarus", "Belgium", "Belize", "Benin"};
        public static readonly string[] typeOfEmployment = new[]{"Choose type of employment...", "Tillsvidareanställning", "Visstidsanställning", "Feriearbetare", "Praktikant"};
        public static readonly string[] roles = new[]{"Choose role...", "Manager", "Co-worker"};
        public static readonly string[] gender = new[]{"Choose gender...", "Female", "Male"};
        public static readonly string[] companies = new[] { "Choose company...", "Example Group Ltd", "Example Studio Ltd", "Example Lighting Ltd", "Example Lighting Domestic Ltd", "Example Retail Ltd", "Example Norway Ltd", "Example Lighting Norway Ltd", "Example Finland Ltd", "Sample Light Ltd" };
        public static readonly string[] creditcards = new[] { "No card", "First card" };
    }
}
