/*
 * Requests a file by a single string id, stored as given.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager
{
    public class QueryFileCmd2
    {
        public QueryFileCmd2(string id)
        {
            Id = id;

        }

        public string  Id { get; set; }
    }
}
