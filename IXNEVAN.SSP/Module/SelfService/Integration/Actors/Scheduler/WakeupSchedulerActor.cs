/*
 * Relays wake-up signals to the scheduler. Each WakeupSchedulerCmd received is turned into a
 * SchedulePingCmd told to SchedulerActor, which then checks its current partition for due entries.
 */
using System;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Scheduler
{
    public class WakeupSchedulerActor : ReceiveActor
    {
        /// <summary>
        ///     Const name for actor
        /// </summary>
        public const string CONST_NAME = "WakeupSchedulerActor";

        public WakeupSchedulerActor()
        {
            Logger.Info("WakeupSchedulerActor constructor");
            try
            {
                Receive<WakeupSchedulerCmd>(p => { runWakeupSchedulerCmd(p); });
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in WakeupSchedulerActor", ex);
            }
        }

        protected void runWakeupSchedulerCmd(WakeupSchedulerCmd cmd)
        {
            Logger.Info("runWakeupSchedulerCmd");
            try
            {
                // A fire-and-forget Tell with no reply expected. Exceptions here are only logged,
                // so a failed relay just skips this wake-up.
                ActorSystemRefs.SchedulerActor.Tell(new SchedulePingCmd());
            }
            catch (Exception ex)
            {
                Logger.Error("Exception in runWakeupSchedulerCmd", ex);
            }
        }

    }

}
