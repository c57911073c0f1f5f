/*
 * Carries no data; only its type matters to the receiving actor.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.IMAPManager
{
    public class IMAPHeartbeatCmd
    {
        public IMAPHeartbeatCmd()
        {

        }
    }
}
