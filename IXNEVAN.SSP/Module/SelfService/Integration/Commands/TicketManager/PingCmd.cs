/*
 * Empty message class whose type alone is the request; it holds no data.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager
{
    public class PingCmd
    {
    }
}
