/*
 * Mail log status codes with explicit values, 10 and 20, so stored numbers keep their meaning.
 */
namespace IXNEVAN.SSP.Module.SelfService.Model.Enums
{
    public enum MailLogStatusEnum
    {
        Sent = 10,
        Test = 20
    }
}
