/*
 * Keeps one-off schedule entries grouped by partition key, persists them, and fires the ones whose
 * time has passed. ScheduleOnceCmd adds an entry, InactiveScheduleOnceCmd marks matching entries
 * deleted, and SchedulePingCmd checks the partition for the current time and notifies
 * ScheduleNotifyActor of due entries. Each partition's list is loaded from the file store once and
 * then kept in memory, so later changes mutate the cached list. After a change the whole list is
 * written back as JSON, and each changed entry is also sent to the schedule object actor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler;
using IXNEVAN.SSP.Module.SelfService.Services;
using Newtonsoft.Json;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Scheduler
{
    public class SchedulerActor : ReceiveActor
    {
        public const string CONST_NAME = "SchedulerActor";

        private SchedulerService schedulerService = new SchedulerService();
 
        /// <summary>
        /// Maps a partition key to its entry list. Only this actor touches it, and Akka processes
        /// one message at a time, so no locking is used.
        /// </summary>
        private Dictionary<string, List<ScheduleOnceModel>> _scheduleDictionary = new Dictionary<string, List<ScheduleOnceModel>>();

        public SchedulerActor()
        {
            Logger.Info("SchedulerActor constructor");
            try
            {
                Receive<InactiveScheduleOnceCmd>(p => { runInactiveScheduleOnceCmd(p); });
                Receive<ScheduleOnceCmd>(p => { runScheduleOnceCmd(p); });
                Receive<SchedulePingCmd>(p => { runSchedulePingCmd(p); });
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in SchedulerActor", ex);
            }
        }


        private List<ScheduleOnceModel> loadSchedules(string partitionKey)
        {
            // Asks the file store and blocks on the reply, so this actor handles no other message
            // until the load finishes.
            var task = ActorSystemRefs.FileStore.Ask(new LoadFileCmd
            (
                partitionKey,
                "scheduler",
                "scheduler",
                LoadFileCmd.FileType.Json
            ));
            task.Wait();
            LoadFileResult loadFileResult = task.Result as LoadFileResult;
            if (loadFileResult.Status == LoadFileResult.StatusEnum.OK)
            {
                ScheduleStorage schedulerStorage = JsonConvert.DeserializeObject<ScheduleStorage>(loadFileResult.Json);
                return schedulerStorage.Schedules;
            }
            // An Error status throws, so nothing is cached and the next call for this partition
            // tries to load again. Any other non-OK status yields an empty list, which
            // getSchedules then caches.
            if (loadFileResult.Status == LoadFileResult.StatusEnum.Error)
            {
                throw new Exception("Can not load the schedules of " + partitionKey);
            }
            return new List<ScheduleOnceModel>();
        }

        private void saveSchedule(ScheduleOnceModel schedule)
        {
            ActorSystemRefs.ScheduleObjectActor.Tell(new SaveScheduledObjectCmd(schedule));
        }

        private void saveSchedules(string partitionKey, List<ScheduleOnceModel> schedules)
        {
            var json = JsonConvert.SerializeObject(new ScheduleStorage
            {
                Schedules = schedules
            });
            ActorSystemRefs.FileStore.Tell(new SaveFileCmd
            (
                partitionKey,
                "scheduler",
                "scheduler",
                json
            ));
        }

        private List<ScheduleOnceModel> getSchedules(string partitionKey)
        {
            // The first access to a partition loads it. After that the cached list is returned by
            // reference, so callers' edits change the cache directly.
            if (!_scheduleDictionary.ContainsKey(partitionKey))
            {
                _scheduleDictionary.Add(partitionKey, loadSchedules(partitionKey));
            }
            return _scheduleDictionary[partitionKey];
        }

        private bool checkSchedule(DateTime now, ScheduleOnceModel scheduleOnce)
        {
            try
            {
                // Only strictly later times count: an entry for 10:00:00 is not due at exactly
                // 10:00:00 but fires on a ping at 10:00:01.
                if (now > scheduleOnce.ScheduledTime)
                {
                    // Marked as triggered before notifying, so the ping's filter skips it next
                    // time; the caller persists the change.
                    scheduleOnce.Triggered = true;
                    ActorSystemRefs.ScheduleNotifyActor.Tell(new ScheduleNotifyCmd(scheduleOnce));
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Exception in checkSchedule", ex);
            }
            return false;
        }

        protected void runInactiveScheduleOnceCmd(InactiveScheduleOnceCmd cmd)
        {
            try
            {
                string partitionKey = schedulerService.createPartitionKey(cmd.Reminder);
                List<ScheduleOnceModel> schedules = getSchedules(partitionKey);
                int changedCount = 0;
                if (schedules != null)
                {
                    // Matches on both ObjectId and ObjectType across the whole partition list,
                    // including entries already triggered or deleted.
                    foreach (var schedule in schedules.Where(
                            a => a.ObjectId == cmd.ObjectId &&
                            a.ObjectType == cmd.ObjectType))
                    {
                        schedule.Deleted = true;
                        saveSchedule(schedule);
                        changedCount++;
                    }
                    if (changedCount > 0)
                    {
                        saveSchedules(partitionKey, schedules);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Exception in runInactiveScheduleOnceCmd", ex);
            }
        }

        protected void runSchedulePingCmd(SchedulePingCmd cmd)
        {
            Logger.Info("runSchedulePingCmd");
            try
            {
                int changedCount = 0;
                DateTime now = DateTime.Now;
                // Only the partition for the current time is scanned, so due entries stored under
                // other partition keys are not checked by this ping.
                string partitionKey = schedulerService.createPartitionKey(now);
                List<ScheduleOnceModel> schedules = getSchedules(partitionKey);
                if (schedules != null)
                {
                    foreach (var schedule in schedules.Where(a => 
                                                a.Triggered == false && 
                                                a.Deleted == false ))
                    {
                        if (checkSchedule(now, schedule))
                        {
                            changedCount++;
                            saveSchedule(schedule);
                        }
                    }
                    // The full list is rewritten at most once per ping, and only when at least one
                    // entry fired.
                    if (changedCount > 0)
                    {
                        saveSchedules(partitionKey, schedules);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Exception in runSchedulePingCmd", ex);
            }
        }

        protected void runScheduleOnceCmd(ScheduleOnceCmd cmd)
        {
            try
            {
                string partitionKey = schedulerService.createPartitionKey(cmd.ScheduledTime);
                ScheduleOnceModel scheduleOnce = new ScheduleOnceModel(cmd.TenantGuid, cmd.ScheduledTime, cmd.ObjectType, cmd.ObjectId, cmd.ScheduleType, partitionKey);
                Logger.Info("runSchedulePingCmd" + partitionKey);
                List<ScheduleOnceModel> schedules = getSchedules(partitionKey);
                // Appended to the cached list first, so a later ping for the same partition sees
                // it without reloading from the file store.
                schedules.Add(scheduleOnce);
                saveSchedules(partitionKey, schedules);
                saveSchedule(scheduleOnce);
            }
            catch (Exception ex)
            {
                Logger.Error("Exception in runScheduleOnceCmd", ex);
            }
        }
    }
}
