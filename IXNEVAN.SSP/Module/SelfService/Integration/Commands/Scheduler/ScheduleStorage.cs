/*
 * JSON root that ScheduleObjectActor reads and writes; Schedules holds every schedule kept for one
 * object.
 */
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler
{
    public class ScheduleStorage
    {
        public List<ScheduleOnceModel> Schedules { get; set; }
        public ScheduleStorage()
        {

        }
    }
}
