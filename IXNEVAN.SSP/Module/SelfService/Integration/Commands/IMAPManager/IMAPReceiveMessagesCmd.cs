/*
 * An empty message whose type alone is what a receiver matches on.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.IMAPManager
{
    public class IMAPReceiveMessagesCmd
    {
        public IMAPReceiveMessagesCmd()
        {

        }
    }
}
