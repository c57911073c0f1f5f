using System;

namespace IXNEVAN.SSP.Module.SelfService.Services
{
    public class SchedulerService
    {
        /// <summary>
        /// Schedules are kept per day: the partition of a time is its date.
        /// </summary>
        public string createPartitionKey(DateTime time)
        {
            // The time of day is dropped, so all times on one day share one key.
            return time.ToString("yyyy-MM-dd");
        }
    }
}
