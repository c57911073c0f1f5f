/*
 * Ticket status codes with gapped explicit values. Transfer sits at 21, right after Review.
 */
namespace IXNEVAN.SSP.Module.SelfService.Model.Enums
{
    public enum TicketStatusEnum
    {
        Draft = 10,
        Review = 20,
        Transfer = 21,
        Submitted = 30,
        Completed = 100,
        Hidden = 110
    }
}
