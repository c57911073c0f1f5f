/*
 * Reports a queue insert as OK or Error only; no id or message comes back.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.QueueManager
{
    public class InsertCmdResult
    {
        public InsertCmdResult(StatusEnum status)
        {
            
            Status = status;

        }
       
        public StatusEnum Status { get; set; }
        public enum StatusEnum
        {
            OK,
            Error
        };
    }
}
