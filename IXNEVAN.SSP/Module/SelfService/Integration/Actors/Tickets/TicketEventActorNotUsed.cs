/*
 * Empty placeholder class with no state or behaviour.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Tickets
{
    public class TicketEventActorNotUsed
    {
        public TicketEventActorNotUsed()
        {
        }
    }

}
