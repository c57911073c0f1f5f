/*
 * Message that wraps one ScheduleOnceModel, stored exactly as the constructor receives it.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler
{
    public class ScheduleNotifyCmd
    {
        public ScheduleNotifyCmd(ScheduleOnceModel scheduleOnce)
        {
            ScheduleOnce = scheduleOnce;
        }

        public ScheduleOnceModel ScheduleOnce { get; set; }
    }
}
