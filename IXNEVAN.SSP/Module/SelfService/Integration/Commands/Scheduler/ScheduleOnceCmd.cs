/*
 * Request data for a one-time schedule: tenant, time, object type and id, and a schedule type.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler
{
    public class ScheduleOnceCmd
    {
        /// <summary>
        /// It has the fields of ScheduleOnceModel except Partition, Triggered and Deleted, and the
        /// constructor takes the schedule type before the object id and type are assigned.
        /// </summary>
        public ScheduleOnceCmd(string tenantGuid, DateTime scheduledTime, string objectType, string objectId, string scheduleType)
        {
            TenantGuid = tenantGuid;
            ScheduledTime = scheduledTime;
            ScheduleType = scheduleType;
            ObjectId = objectId;
            ObjectType = objectType;
        }

        public DateTime ScheduledTime { get; set; }
        public string TenantGuid { get; set; }
        public string ObjectType { get; set; }
        public string ScheduleType { get; set; }
        public string ObjectId { get; set; }

    }
}
