/*
 * Reports an upsert outcome as the resulting id string and an OK or Error status, with OK as the
 * default.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager
{
    public class UpsertFileResult
    {
        public UpsertFileResult(string id, UpsertFileResult.StatusEnum status)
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
