/*
 * Reports an insert outcome as an id string and an OK or Error status; OK is the default enum
 * value, 0.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager
{
    public class InsertFileResult
    {
        public InsertFileResult(string id, InsertFileResult.StatusEnum status)
        {
            Id = id;
            Status = status;

        }
        public string Id { get; set; }
        public StatusEnum Status { get; set; }
        public enum StatusEnum
        {
            OK,
            Error
        };
    }
}
