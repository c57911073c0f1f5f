/*
 * Data shapes for option lists: an id and name pair, a request holding list ids and a dependant
 * id, and a result pairing a list id with its options.
 */
namespace IXNEVAN.SSP.Services
{
    public class Option
    {
        public int id { get; set; }
        public string name { get; set; }

        public Option(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
        
    }

    public class OptionListParameters
    {
        public string documentType { get; set; }

        public string[] SelectIds { get; set; }

        /// <summary>
        /// A non-nullable int, so an absent value arrives as 0. With 0, agreementArea and mainRole
        /// are empty, location gives its first set, and workingTime gives two options.
        /// </summary>
        public int dependantId { get; set; }

    }

    public class OptionListResult
    {
        public string id { get; set; } 
        public Option[] optionslist { get; set; } 
    }
}
