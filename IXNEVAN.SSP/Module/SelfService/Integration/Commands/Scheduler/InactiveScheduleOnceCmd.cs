/*
 * Message naming a scheduled object by tenant, object type and object id, together with a reminder
 * time.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler
{
    public class InactiveScheduleOnceCmd
    {
        /// <summary>
        /// Unlike ScheduleOnceCmd it has no schedule type, and the reminder DateTime comes second,
        /// before objectType and objectId.
        /// </summary>
        public InactiveScheduleOnceCmd(string tenantGuid, DateTime reminder, string objectType, string objectId)
        {
            TenantGuid = tenantGuid;
            ObjectId = objectId;
            ObjectType = objectType;
            Reminder = reminder;
        }

        public string TenantGuid { get; set; }

        public DateTime Reminder { get; set; }

        public string ObjectType { get; set; }

        public string ObjectId { get; set; }
    }
}
