/*
 * Creates the module's long-lived root actors once the actor system has started and publishes
 * their references through the static ActorSystemRefs holder, where other code reaches them. The
 * class is discovered through MEF as an IActorInitializer and receives the factory that creates
 * the actors. The blobstorage app setting chooses the storage backend: without it, each storage
 * area gets its own FileStoreActor, and with it, all nine storage references point at one
 * BlobStoreActor. Each creation uses a distinct name, so two references share an actor only where
 * one is copied from another.
 */
using System;
using System.Configuration;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.TaskManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.TicketManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.EntityManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.FileManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.IndexManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.KeyValueManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.LogManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.PermissionsManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.QueueManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Scheduler;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.SearchManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.TabularDataManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Tickets;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.UserManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.AzureSearchManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.BlobStore;

namespace IXNEVAN.SSP.Module.SelfService.Initializers
{
    /// <summary>
    /// Exported under the IActorInitializer contract so a MEF composition importing that contract
    /// picks this class up without a direct reference.
    /// </summary>
    [Export(typeof (IActorInitializer))]
    public class UpdateActorSystemRefsInitializers : IActorInitializer
    {
        /// <summary>
        /// Every ActorSystemRefs field named here is overwritten on each call; nothing checks
        /// whether a reference was already set.
        /// </summary>
        public void RunAfterStartup(IActorFactoryService actorFactoryService)
        {
            ActorSystemRefs.TicketProcessor = actorFactoryService.CreateRootActor<TicketProcessor>("ActorSystemRefs_TicketProcessor");
            ActorSystemRefs.LogManager = actorFactoryService.CreateRootActor<LogManagerActor>("ActorSystemRefs_LogManagerActor");


            ActorSystemRefs.IndexManager = actorFactoryService.CreateRootActor<IndexManagerActor>("ActorSystemRefs_IndexManagerActor");
            // A null, missing or empty blobstorage value selects local file stores; any other
            // value selects the shared blob store.
            if (String.IsNullOrEmpty(ConfigurationManager.AppSettings["blobstorage"]))
            {
                // Nine separate FileStoreActor instances, one per storage area, numbered 1 to 9 in
                // their names so each has a unique actor name.
                ActorSystemRefs.PermissionFileStore = actorFactoryService.CreateRootActor<FileStoreActor>("ActorSystemRefs_FileStoreActor1");
                ActorSystemRefs.TicketFileStore = actorFactoryService.CreateRootActor<FileStoreActor>("ActorSystemRefs_FileStoreActor2");
                ActorSystemRefs.TaskFileStore = actorFactoryService.CreateRootActor<FileStoreActor>("ActorSystemRefs_FileStoreActor3");
                ActorSystemRefs.EntityFileStore = actorFactoryService.CreateRootActor<FileStoreActor>("ActorSystemRefs_FileStoreActor4");
                ActorSystemRefs.IndexFileStore = actorFactoryService.CreateRootActor<FileStoreActor>("ActorSystemRefs_FileStoreActor5");
                ActorSystemRefs.KeyValueFileStore = actorFactoryService.CreateRootActor<FileStoreActor>("ActorSystemRefs_FileStoreActor6");
                ActorSystemRefs.LogFileStore = actorFactoryService.CreateRootActor<FileStoreActor>("ActorSystemRefs_FileStoreActor7");
                ActorSystemRefs.UserFileStore = actorFactoryService.CreateRootActor<FileStoreActor>("ActorSystemRefs_FileStoreActor8");
                ActorSystemRefs.FileStore = actorFactoryService.CreateRootActor<FileStoreActor>("ActorSystemRefs_FileStoreActor9");
            }
            else
            {
                ActorSystemRefs.PermissionFileStore = actorFactoryService.CreateRootActor<BlobStoreActor>("ActorSystemRefs_BlobStoreActor");
                // The other eight references are copies of the same actor reference, so storage
                // messages from every area go to the single BlobStoreActor.
                ActorSystemRefs.TicketFileStore = ActorSystemRefs.PermissionFileStore;
                ActorSystemRefs.TaskFileStore = ActorSystemRefs.PermissionFileStore;
                ActorSystemRefs.EntityFileStore = ActorSystemRefs.PermissionFileStore;
                ActorSystemRefs.IndexFileStore = ActorSystemRefs.PermissionFileStore;
                ActorSystemRefs.KeyValueFileStore = ActorSystemRefs.PermissionFileStore;
                ActorSystemRefs.LogFileStore = ActorSystemRefs.PermissionFileStore;
                ActorSystemRefs.UserFileStore = ActorSystemRefs.PermissionFileStore;
                ActorSystemRefs.FileStore = ActorSystemRefs.PermissionFileStore;
            }
            // The manager actors are created the same way whichever storage backend was chosen.
            ActorSystemRefs.KeyValueManager = actorFactoryService.CreateRootActor<KeyValueManagerActor>("ActorSystemRefs_KeyValueManagerActor");
            ActorSystemRefs.QueueManager = actorFactoryService.CreateRootActor<QueueManagerActor>("ActorSystemRefs_QueueManagerActor");
            ActorSystemRefs.TabularDataManager = actorFactoryService.CreateRootActor<TabularDataManagerActor>("ActorSystemRefs_TabularDataManagerActor");
            ActorSystemRefs.TaskManager = actorFactoryService.CreateRootActor<TaskManagerActor>("ActorSystemRefs_TaskManagerActor");
            ActorSystemRefs.TicketManager = actorFactoryService.CreateRootActor<TicketManagerActor>("ActorSystemRefs_TicketManagerActor");
            ActorSystemRefs.EntityManager = actorFactoryService.CreateRootActor<EntityManagerActor>("ActorSystemRefs_EntityManagerActor");
            ActorSystemRefs.SearchManager = actorFactoryService.CreateRootActor<SearchManagerActor>("ActorSystemRefs_SearchManagerActor");
            ActorSystemRefs.AzureSearchManager = actorFactoryService.CreateRootActor<AzureSearchManagerActor>("ActorSystemRefs_AzureSearchManagerActor");
            ActorSystemRefs.PermissionsManager = actorFactoryService.CreateRootActor<PermissionsManagerActor>("ActorSystemRefs_PermissionsManagerActor");
            ActorSystemRefs.FileManager = actorFactoryService.CreateRootActor<FileManagerActor>("ActorSystemRefs_FileManagerActor");
            ActorSystemRefs.UserManager = actorFactoryService.CreateRootActor<UserManagerActor>("ActorSystemRefs_UserManagerActor");
            ActorSystemRefs.WorkflowManager = actorFactoryService.CreateRootActor<WorkflowManagerActor>("ActorSystemRefs_WorkflowManagerActor");
            ActorSystemRefs.SchedulerActor = actorFactoryService.CreateRootActor<SchedulerActor>("ActorSystemRefs_SchedulerActor");
            ActorSystemRefs.ScheduleObjectActor = actorFactoryService.CreateRootActor<ScheduleObjectActor>("ActorSystemRefs_ScheduleObjectActor");
            ActorSystemRefs.ScheduleNotifyActor = actorFactoryService.CreateRootActor<ScheduleNotifyActor>("ActorSystemRefs_ScheduleNotifyActor");
        }


        /// <summary>
        /// Fixed ordering value reported through IActorInitializer; where this initializer falls
        /// among others depends on the values they return.
        /// </summary>
        public int Order
        {
            get { return 100; }
        }
    }
}
