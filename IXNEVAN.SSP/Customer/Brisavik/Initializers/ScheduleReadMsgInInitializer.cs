/*
 * Creates three root actors at startup and schedules repeating messages to them. A read command
 * goes out every 60 seconds after a 60-second delay, and a wakeup command every 60 seconds after
 * 30. Unless the MailPolling app setting is "off", a receive-messages command goes out every 120
 * seconds after 5.
 */
using System;
using System.Configuration;
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Activity;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.ExchangeMailManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Activity;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Scheduler;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.ExchangeMailManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler;

namespace IXNEVAN.SSP.Customer.Brisavik.Initializers
{
    [Export(typeof (IActorInitializer))]
    public class ScheduleReadMsgInInitializer : IActorInitializer
    {
        public void RunAfterStartup(IActorFactoryService actorFactoryService)
        {
            // The mail manager actor is created even when MailPolling later turns polling off, so
            // it then exists with nothing scheduled.
            var exchangeMailManagerActor = actorFactoryService.CreateRootActor<ExchangeMailManagerActor>("ActorScheduler_IMAPActor");
            var wakeupSchedulerActor = actorFactoryService.CreateRootActor<WakeupSchedulerActor>("ActorScheduler_WakeupSchedulerActor");

            var readMsgInActor = actorFactoryService.CreateRootActor<ReadMsgInActor>("ActorScheduler_ReadMsgInActor");

            var actorSystem = actorFactoryService.GetActorSystem();
            actorSystem.Scheduler.ScheduleTellRepeatedly(TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(60),
                readMsgInActor, new ReadMsgInCommand(), null);
            Logger.Info("Scheduled ReadMsgInCommand to run every 60 seconds.");

            Logger.Info("Scheduled WakeupSchedulerCmd to run every 60 seconds.");
            // The 30-second first delay staggers wakeups from reads: wakeups arrive at 30, 90 and
            // 150 seconds, reads at 60, 120 and 180.
            actorSystem.Scheduler.ScheduleTellRepeatedly(TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(60),
                wakeupSchedulerActor, new WakeupSchedulerCmd(), null);

            // A missing setting gives null, which "off".Equals treats as unequal, so polling stays
            // on; the match ignores case.
            if ("off".Equals(ConfigurationManager.AppSettings["MailPolling"], StringComparison.CurrentCultureIgnoreCase)) return;
            actorSystem.Scheduler.ScheduleTellRepeatedly(
            TimeSpan.FromSeconds(5),
            TimeSpan.FromSeconds(120),
            exchangeMailManagerActor,
            new ReceiveMessagesCmd(),
            null );
        }

        public int Order { get { return 100; } }
    }
}
