/*
 * Two data-free message types; receivers act on the type alone, so neither needs fields.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler
{
    public class WakeupSchedulerCmd
    {
        public WakeupSchedulerCmd()
        {

        }
    }

    public class SchedulePingCmd
    {
        public SchedulePingCmd()
        {

        }
    }

}
