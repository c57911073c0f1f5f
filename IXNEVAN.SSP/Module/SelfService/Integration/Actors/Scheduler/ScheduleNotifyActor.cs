/*
 * Turns a due schedule entry into a workflow reminder. On start it creates a child workflow actor.
 * Each ScheduleNotifyCmd it receives becomes a ReminderCommand, carrying the entry's object id
 * parsed as a number and its schedule type, which is then told to that child.
 */
using System;
using Akka.Actor;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Scheduler
{
    public class ScheduleNotifyActor : ReceiveActor
    {
        /// <summary>
        ///     Const name for actor
        /// </summary>
        public const string CONST_NAME = "ScheduleNotifyActor";

        private readonly IActorFactoryService _actorFactoryService;
        /// <summary>
        /// Set in PreStart. It stays null if creating the child failed, and then each later Tell
        /// throws and is logged by the handler.
        /// </summary>
        private IActorRef _workflowActor;

        public ScheduleNotifyActor(IActorFactoryService actorFactoryService)
        {
            _actorFactoryService = actorFactoryService;
            Receive<ScheduleNotifyCmd>(p => { runScheduleNotifyCmd(p); });
        }

        protected override void PreStart()
        {
            try
            {
                // The child name is built from this actor's own name, so an actor named X gets a
                // child named X_WorkflowActor.
                _workflowActor = _actorFactoryService.CreateActor<WorkflowActor>(Context, Self.Path.Name + "_WorkflowActor");
            }
            catch (Exception ex)
            {
                Logger.Error("Exception in PreStart", ex);
            }
            base.PreStart();
        }

        protected void runScheduleNotifyCmd(ScheduleNotifyCmd cmd)
        {
            try
            {
                Logger.Debug(Self.Path.Name + ": OnReceive ScheduleNotifyCmd");
                // long.Parse throws on a non-numeric ObjectId; the catch below logs it and the
                // command is dropped without retry.
                long reminderId = long.Parse(cmd.ScheduleOnce.ObjectId);
                string reminderType = cmd.ScheduleOnce.ScheduleType;

                _workflowActor.Tell(new ReminderCommand(reminderId, reminderType), ActorRefs.NoSender);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Exception ScheduleNotifyCmd", ex);
            }
        }

    }
}
