/*
 * Stored form of one schedule, serialized inside ScheduleStorage; ScheduleObjectActor files it
 * under ObjectType_ObjectId, so type Ticket and id 42 give Ticket_42, and keeps at most one entry
 * per ScheduleType there.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler
{
    public class ScheduleOnceModel
    {
        /// <summary>
        /// The parameterless constructor lets JsonConvert build instances when stored schedules are
        /// loaded.
        /// </summary>
        public ScheduleOnceModel() { }
        public ScheduleOnceModel(string tenantGuid, DateTime scheduledTime, string objectType, string objectId, string scheduleType, string partition)
        {
            TenantGuid = tenantGuid;
            ScheduledTime = scheduledTime;
            ObjectId = objectId;
            ObjectType = objectType;
            Partition = partition;
            ScheduleType = scheduleType;
        }

        public string Partition { get; set; }
        public DateTime ScheduledTime { get; set; }
        public string TenantGuid { get; set; }
        public string ObjectType { get; set; }
        public string ObjectId { get; set; }
        public string ScheduleType { get; set; }
        /// <summary>
        /// Triggered and Deleted are not set by the constructor and start false.
        /// </summary>
        public bool Triggered { get; set; }
        public bool Deleted { get; set; }
    }
}
