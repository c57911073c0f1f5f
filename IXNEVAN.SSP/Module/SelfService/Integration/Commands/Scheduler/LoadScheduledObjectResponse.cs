/*
 * Reply from ScheduleObjectActor: OK with the object's schedules, an empty list when none are
 * stored, or Error with null Schedules when loading fails.
 */
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler
{
    public class LoadScheduledObjectResponse
    {
        public LoadScheduledObjectResponse(List<ScheduleOnceModel> schedules, StatusEnum status)
        {
            Schedules = schedules;
            Status = status;
        }

        public List<ScheduleOnceModel> Schedules { get; set; }

        public StatusEnum Status { get; set; }

        public enum StatusEnum
        {
            OK = 0,
            NotFound = 1,
            Error = 2,
        }
    }
}
