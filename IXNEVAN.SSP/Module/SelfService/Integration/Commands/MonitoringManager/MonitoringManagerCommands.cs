/*
 * Empty message class; its type alone is the request, and it carries no data.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.MonitoringManager
{
    public class RunSystemTestCmd
    {
    }
}
