/*
 * Carries no data; only its type matters to the actor receiving it.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.ExchangeMailManager
{
    public class ReceiveMessagesCmd
    {
        public ReceiveMessagesCmd()
        {

        }
    }
}
