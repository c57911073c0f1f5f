/*
 * Mirrors the columns that DelayedTasksService.GetUserCmdResult reads from the MsgIn table into
 * UserCmdResult, which uses the same property names; here Id is nullable.
 */
namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
    public class MsgIn
    {
        public int? Id { get; set; }

        public int TicketId { get; set; }

        public string UserName { get; set; }
        public string Email { get; set; }
        public string Pwd { get; set; }
        public int IntStatus { get; set; }
        public string ErrorMessage { get; set; }
    }
}
