/*
 * Keeps the application's actor references in static properties, so any code in the process can
 * message an actor without having it passed in. No actor is created here. Each property stays null
 * until some startup code assigns it, and anything that reads a property before then gets null.
 * The setters are public, so any code can replace a reference at any time.
 */
using Akka.Actor;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;

namespace IXNEVAN.SSP.Common
{
    public static class ActorSystemRefs
    {
        /// <summary>
        /// These are plain auto-properties with no locking. A caller that copied a reference keeps
        /// the old actor after a later reassignment, so assigning them all before other code reads
        /// them avoids mixing old and new actors.
        /// </summary>
        public static IActorRef TicketProcessor { get; set; }
        public static IActorRef PermissionsManager { get; set; }
        public static IActorRef TicketManager { get; set; }
        public static IActorRef EntityManager { get; set; }
        public static IActorRef SearchManager { get; set; }
        public static IActorRef AzureSearchManager { get; set; }
        public static IActorRef TaskManager { get; set; }
        public static IActorRef LogManager { get; set; }
        public static IActorRef IndexManager { get; set; }
        public static IActorRef QueueManager { get; set; }
        public static IActorRef PermissionFileStore { get; set; }
        public static IActorRef TaskFileStore { get; set; }
        public static IActorRef EntityFileStore { get; set; }
        public static IActorRef IndexFileStore { get; set; }
        public static IActorRef KeyValueFileStore { get; set; }
        public static IActorRef TabularDataManager { get; set; }
        public static IActorRef LogFileStore { get; set; }
        public static IActorRef UserFileStore { get; set; }
        public static IActorRef TicketFileStore { get; set; }
        public static IActorRef KeyValueManager { get; set; }
        public static IActorRef FileManager { get; set; }
        public static IActorRef UserManager { get; set; }
        public static IActorRef WorkflowManager { get; set; }
        public static IActorRef FileStore { get; set; }
        public static IActorRef SchedulerActor { get; set; }
        public static IActorRef ScheduleObjectActor { get; set; }
        public static IActorRef ScheduleNotifyActor { get; set; }
    }
}
