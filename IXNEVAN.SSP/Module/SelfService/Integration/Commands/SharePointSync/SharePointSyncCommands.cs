/*
 * Empty message class; sending an instance is the whole request.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.SharePointSync
{
    public class RunSyncCmd    {
    }
}
