/*
 * Akka actor that, on each ReadMsgInCommand, scans open custom tasks and newly arrived MsgIn
 * records and turns them into commands for a TicketProcessor child actor. Settings read once in
 * the constructor decide whether it does anything at all. The child is created in PreStart, which
 * Akka runs before any message is handled, so Handle can use _ticketProcessor without a null
 * check. Handled MsgIn rows are given a new status code through IMsgInOutService.
 */
using System;
using System.Collections.Generic;
using Akka.Actor;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Activity;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Common.Configuration;
using System.Configuration;
using IXNEVAN.SSP.Module.SelfService.Services.MsgInOut;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Tickets;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Activity
{
    /// <summary>
    /// This actor reads open custom tasks and incoming messages and passes them on to the ticket processor
    /// </summary>
    public class ReadMsgInActor : ReceiveActor
    {

        /// <summary>
        /// Need a constant name for pass-to-string address. See http://doc.akka.io/docs/akka/2.0.3/scala/actors.html#Remote_Actor_References
        /// </summary>
        public const string CONST_NAME = "ReadMsgInActor";
        // Dependencies
        private readonly IActorFactoryService _actorFactoryService;

        // Actor
        private IActorRef _ticketProcessor;
        private readonly IMsgInOutService _msgInOutService;
        private readonly ITaskService _taskService;

        private bool simulate = false;

        /// <summary>
        /// Set when DisableMsgIn has any non-empty value, even "false"; Handle then ignores every
        /// command.
        /// </summary>
        private bool disable = false;

        private Random random = null;
        /// <summary>
        /// A constructor taking the services the actor will use
        /// </summary>
        /// <param name="actorFactoryService"></param>
        /// <param name="msgInOutService"></param>
        /// <param name="taskService"></param>
        public ReadMsgInActor(IActorFactoryService actorFactoryService,
            IMsgInOutService msgInOutService, ITaskService taskService)
        {
            _actorFactoryService = actorFactoryService;
            _msgInOutService = msgInOutService;
            _taskService = taskService;

            random = new Random();

            // Only the exact lowercase "true" enables simulation.
            if ("true".Equals(ConfigurationManager.AppSettings["SimulatedMsgIntegration"]))
            {
                simulate = true;
            }

            if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["DisableMsgIn"]))
            {
                disable = true;
            }

            // ReadMsgInCommand is the only message type this actor handles.
            Receive<ReadMsgInCommand>(cmd => Handle(cmd));
        }

        private void Handle(ReadMsgInCommand cmd)
        {
            if (disable)
                return;

            Logger.Warn("ReadMsgInActor Handle");
            // Tasks are checked before messages; an exception in either is logged and ends this
            // run, so a failure in CheckTasks skips the message scan until the next command.
            try {
                CheckTasks();
                CheckForNewMsgIn();
            }
            catch (Exception e)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in ReadMsgInActor Handle", e);
            }
        }

        /// <summary>
        /// Forwards each open custom task whose EventName is exactly "EmploymentId" as a
        /// CreateEmploymentIdCommand; nothing here changes the task, so while it stays in the open
        /// list it is sent again on every command.
        /// </summary>
        private void CheckTasks()
        {
            List<Task> tasks = _taskService.GetOpenCustomTasks();
            // A null list is treated as no tasks.
            if (tasks == null) return;
            foreach (Task task in tasks)
            {
                // Employment id
                if ("EmploymentId".Equals(task.EventName))
                {
                    _ticketProcessor.Tell(new CreateEmploymentIdCommand(task.TickeId, task.Id.Value, 1,"", "brisavik"));
                }
            }
        }
        private void CheckForNewMsgOut()
        {

            List <MsgOut> msgOuts = _msgInOutService.getNewMsgOut();
            foreach (MsgOut msgOut in msgOuts){
                _msgInOutService.UpdateMsgOutStatus(msgOut.Id.Value, 1);
                 MsgIn msgIn = new MsgIn {Email = "", TicketId = msgOut.TicketId.Value , 
                     Pwd = random.Next(10000)+"", UserName = Convert.ToChar(random.Next(20) + 65).ToString() + Convert.ToChar(random.Next(20) + 65) + Convert.ToChar(random.Next(20) + 65)+ Convert.ToChar(random.Next(20) + 65)+ Convert.ToChar(random.Next(20) + 65),
                     IntStatus = 0
                    };
                 _msgInOutService.CreateMsgIn(msgIn);

            }




        }



        /// <summary>
        /// For each new MsgIn, loads the UserCmdStatus and the task by the message's TicketId, then
        /// acts on the message's IntStatus.
        /// </summary>
        private void CheckForNewMsgIn()
        {
            Logger.Warn("ReadMsgInActor CheckForNewMsgIn");
            List<MsgIn> msgIns = _msgInOutService.getNewMsgIn();
            foreach (MsgIn msgIn in msgIns){
                Logger.Warn("Found " + msgIn.Id);
              UserCmdStatus userCmdStatus= _msgInOutService.GetUserCmdStatusByTicketId(msgIn.TicketId);
                Task task = _taskService.GetTask(msgIn.TicketId);
                if (task == null) {
                    Logger.Warn("task == null");
                    // Status 11 marks a message whose ticket has no task; it is not forwarded.
                    _msgInOutService.UpdateMsgInStatus(msgIn.Id.Value, 11);
                    continue;
                }
                
                    // Only IntStatus 2 is forwarded, as an AccountCreationResultCommand carrying
                    // the user name, email, password, error message and stored command, and the
                    // message is then set to status 10; messages with any other IntStatus are left
                    // as they are.
                    if (msgIn.IntStatus == 2) {
                        Logger.Warn("msg.IntStatus == 2");

                        _ticketProcessor.Tell(new AccountCreationResultCommand(task.TickeId, task.Id.Value,msgIn.UserName, msgIn.Email, msgIn.Pwd, msgIn.IntStatus, msgIn.ErrorMessage, userCmdStatus.Cmd, "brisavik"));
                        _msgInOutService.UpdateMsgInStatus(msgIn.Id.Value, 10);
                        Logger.Warn("UpdateMsgInStatus 10");
            }
        }

            

        }


        /// <summary>
        /// Called when the actor is first created
        /// </summary>
        protected override void PreStart()
        {
            // Created in this actor's Context, so the TicketProcessor is a child supervised by
            // this actor and stops with it.
            _ticketProcessor = _actorFactoryService.CreateActor<TicketProcessor>(Context, "TicketProcessor");
        }
    }
}
