/*
 * Filled by GetUserCmdStatus, which selects only Id, TicketId and IntStatus, so Cmd stays 0.
 */
namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
    public class UserCmdStatus
    {
        public int Id { get; set; }
        public int TicketId { get; set; }
        public int IntStatus { get; set; }
        public int Cmd { get; set; }
    }
}
