/*
 * Carries the numeric id of the entity to open.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.QueueManager
{
    public class OpenEntityCmd
    {
        public OpenEntityCmd(long id)
        {
            Id = id;

        }

        public long Id { get; set; }
    }
}
