/*
 * Asks ScheduleObjectActor to store one schedule, replacing any stored entry of the same
 * ScheduleType for that object; no reply is sent.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler
{
    public class SaveScheduledObjectCmd
    {
        public SaveScheduledObjectCmd(ScheduleOnceModel scheduleOnceModel)
        {
            this.ScheduleOnceModel = scheduleOnceModel;
        }

        public ScheduleOnceModel ScheduleOnceModel { get; set; }
    }
}
