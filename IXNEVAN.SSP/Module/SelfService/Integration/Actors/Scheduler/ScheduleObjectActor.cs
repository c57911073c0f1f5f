using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Scheduler
{
    /// <summary>
    /// Store and load scheduled objects as a json file keyed on object type and object id
    /// </summary>
    public class ScheduleObjectActor : ReceiveActor
    {
        /// <summary>
        /// Actor name
        /// </summary>
        public const string CONST_NAME = "ScheduleObjectActor";

        /// <summary>
        /// The constructor for all actors don't have to implement these, there is a default constructor
        /// </summary>
        public ScheduleObjectActor()
        {

            /// <summary>
            /// Handle each type of message using the pattern match inherited from the ReceiveActor parent class
            /// You can handle each individual message or a hierarchy for example Pet base message and Cat, Dog are
            /// derived classes and you are interested if any kind of Pet call with Receive<Pet>
            /// You can declare multiple Receive methods in your actor and Akka .net will sort it out, no if/then logic needed
            /// See https://getakka.net/articles/actors/receive-actor-api.html for more information
            /// </summary>
            Receive<SaveScheduledObjectCmd>(p => { runSaveScheduledObjectCmd(p); });
            Receive<LoadScheduledObjectCmd>(p => { runLoadScheduledObjectCmd(p); });
        }

        /// <summary>
        /// One JSON file per object type and id holds all of that object's schedules. NotFound
        /// gives an empty list, and any other non-OK status throws.
        /// </summary>
        private List<ScheduleOnceModel> loadSchedules(string id)
        {
            var loadWorkflowSchedulesCmd = IXNEVAN.SSP.Common.ActorSystemRefs.FileStore.Ask(new LoadFileCmd(id, "scheduler", "scheduler", LoadFileCmd.FileType.Json), null);
            // Blocks on the Ask, so this actor handles no other message until the file store
            // answers.
            loadWorkflowSchedulesCmd.Wait();
            var result = loadWorkflowSchedulesCmd.Result as LoadFileResult;
            if (result.Status == LoadFileResult.StatusEnum.OK)
            {
                var storage = JsonConvert.DeserializeObject<ScheduleStorage>(result.Json);
                return storage.Schedules;
            }
            else if (result.Status == LoadFileResult.StatusEnum.NotFound)
            {
                return new List<ScheduleOnceModel>();
            }
            else
            {
                throw new Exception("Can not load the schedules of " + id);
            }
        }

        /// <summary>
        /// Read-modify-write that keeps at most one schedule per ScheduleType for each object. A
        /// newer schedule replaces the old one and moves to the end of the list.
        /// </summary>
        private void saveSchedule(ScheduleOnceModel schedule)
        {
            var id = makeId(schedule);
            var schedules = loadSchedules(id);
            var foundIndex = schedules.FindIndex(item => item.ScheduleType == schedule.ScheduleType);
            if (foundIndex > -1)
            {
                schedules.RemoveAt(foundIndex);
            }

            schedules.Add(schedule);
            var json = JsonConvert.SerializeObject(new ScheduleStorage { Schedules = schedules });
            // The save is not awaited, so its failures never reach this actor.
            ActorSystemRefs.FileStore.Tell(new SaveFileCmd(id, "scheduler", "scheduler", json));
        }

        private static string makeId(ScheduleOnceModel schedule)
        {
            return makeId(schedule.ObjectType, schedule.ObjectId);
        }

        /// <summary>
        /// For example, "Ticket" and "42" give "Ticket_42".
        /// </summary>
        private static string makeId(string objectType, string objectId)
        {
            return objectType + "_" + objectId;
        }

        /// <summary>
        /// No reply is sent. Errors are only logged.
        /// </summary>
        protected void runSaveScheduledObjectCmd(SaveScheduledObjectCmd cmd)
        {
            try
            {
                Logger.Debug(Self.Path.Name + ": " + "OnReceive SaveScheduledObjectCmd");
                saveSchedule(cmd.ScheduleOnceModel);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Exception SaveScheduledObjectCmd", ex);
            }
        }

        /// <summary>
        /// Replies with the list, which is empty when no file exists, or with Error and null.
        /// </summary>
        protected void runLoadScheduledObjectCmd(LoadScheduledObjectCmd cmd)
        {
            try
            {
                Logger.Debug(Self.Path.Name + ": " + "OnReceive LoadScheduledObjectCmd");
                var id = makeId(cmd.ObjectType, cmd.ObjectId);

                var result = loadSchedules(id);
                Sender.Tell(new LoadScheduledObjectResponse(result, LoadScheduledObjectResponse.StatusEnum.OK), Self);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Exception LoadScheduledObjectCmd", ex);
                Sender.Tell(new LoadScheduledObjectResponse(null, LoadScheduledObjectResponse.StatusEnum.Error), Self);
            }
        }
    }
}
