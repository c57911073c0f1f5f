/*
 * Keeps task records in an in-memory dictionary that works as a cache over a task file store,
 * handling one command message per handler. Reads go through GetTask, which on a cache miss asks
 * the file store synchronously and caches what it loads. Every write goes through StoreTask, which
 * sends the task to the file store, index manager and log manager and saves the id counter, all
 * without waiting for replies. The id counter comes from the "FirstId" app setting in the
 * constructor, and PreStart then replaces it with the value saved in the key-value manager, if one
 * exists. Queries and bulk deletes first ask the ticket manager or permissions manager which task
 * ids apply.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.KeyValueManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TaskManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager;


using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Task = IXNEVAN.SSP.Module.SelfService.Model.Domain.Task;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.TaskManager
{
    public class TaskManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "TaskManagerActor";

        /// <summary>
        /// Cache of tasks keyed by id. GetTask and the insert, update, open and close handlers add
        /// or replace entries. Only the delete-all handler removes them.
        /// </summary>
        private Dictionary<long, Task> store = null;

        /// <summary>
        /// Last id handed out. The constructor overwrites this initial value with the "FirstId"
        /// setting, and PreStart may overwrite it again. An insert without an id increments it
        /// before use, so with a counter of 600 the first generated id is 601.
        /// </summary>
        private long LastId = 600;
        /// <summary>
        /// Key under which LastId is saved in and read back from the key-value manager.
        /// </summary>
        private string actorKey="taskManager";

        public TaskManagerActor() 
        {
            this.store = new Dictionary<long, Task>();
            // long.Parse throws if the setting is missing or not a number, so the actor fails to
            // construct.
            this.LastId = long.Parse(ConfigurationManager.AppSettings["FirstId"]);
            Receive<LoadTaskCmd>(cmd => HandleLoadTaskCmd(cmd));
            Receive<InsertTaskCmd>(cmd => HandleInsertTaskCmd(cmd));
            Receive<UpdateTaskCmd>(cmd => HandleUpdateTaskCmd(cmd));
            Receive<QueryTaskCmd>(cmd => HandleQueryTaskCmd(cmd));
            Receive<OpenTaskCmd>(cmd => HandleOpenTaskCmd(cmd));
            Receive<CloseTaskCmd>(cmd => HandleCloseTaskCmd(cmd));
            Receive<DeleteAllTasksCmd>(cmd => HandleDeleteAllTasksCmd(cmd));
        }

        /// <summary>
        /// Loads the ticket synchronously, then for each task id listed on it drops the cached task
        /// and asks the file store and index manager to delete it. Nothing happens if the ticket
        /// ask returns null or a non-OK status. No reply is sent, and log entries and the id
        /// counter are left as they are.
        /// </summary>
        private void HandleDeleteAllTasksCmd(DeleteAllTasksCmd cmd)
        {
            var result = AkkaHelper.StaticAkkaHelper.AskSync<LoadTicketResult>(ActorSystemRefs.TicketManager, new LoadTicketCmd(cmd.TicketId));
            if (result != null)
            {
                if(result.Status==LoadTicketResult.StatusEnum.OK)
                {
                    long[] array = null;
                    {
                         array = result.Ticket.TaskIdArray;
                    }
                    foreach (var item in array)
                    {
                        this.store.Remove(item);
                        ActorSystemRefs.TaskFileStore.Tell(new DeleteFileCmd(item, "task", "data"));
                        ActorSystemRefs.IndexManager.Tell(new DeleteIndexCmd("task", item));
                    }
                }

            }
        }

        /// <summary>
        /// Replies OK with the task, NotFound when GetTask finds it neither in the cache nor in the
        /// file store, and Error with a null task if an exception is thrown.
        /// </summary>
        private void HandleLoadTaskCmd(LoadTaskCmd cmd)
        {
            try
            {
                

                var task = GetTask(cmd.TaskId);

                if (task != null)
                {
                    var result = new LoadTaskResult(task, LoadTaskResult.StatusEnum.OK);
                    Sender.Tell(result, Self);
                }
                else
                {
                    Sender.Tell(new LoadTaskResult(null, LoadTaskResult.StatusEnum.NotFound), Self);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in TaskManagerActor LoadTaskCmd", ex);
                Sender.Tell(new LoadTaskResult(null, LoadTaskResult.StatusEnum.Error), Self);
            }
        }
        /// <summary>
        /// Builds the index record from Status and AssignedTo only, so the index holds just these
        /// two fields of a task.
        /// </summary>
        private dynamic getProperties(Task task)
        {
            dynamic properties = new ExpandoObject();
            properties.Status = task.Status;
            properties.AssignedTo = task.AssignedTo;

            return properties;
        }
        /// <summary>
        /// Saves the full task as JSON and updates its index entry, log and the saved id counter.
        /// Every send is a Tell, so the handler never learns whether a save worked. task.Id must
        /// have a value, because Id.Value throws otherwise. The counter is saved on updates too,
        /// not just on inserts.
        /// </summary>
        private void StoreTask(Task task)
        {
            var json = JsonConvert.SerializeObject(task);

            //Save to filestore
            ActorSystemRefs.TaskFileStore.Tell(new SaveFileCmd(task.Id.Value, "task", "data", json));

            //Save to Index
            ActorSystemRefs.IndexManager.Tell(new UpsertIndexCmd("task", new Commands.IndexManager.IndexItem(task.Id.Value, getProperties(task))));

            //Save to logs
            ActorSystemRefs.LogManager.Tell(new InsertLogCmd(task.Id.Value, new Commands.LogManager.LogItem("info", null, new { Message = "Task created or updated" })));
            ActorSystemRefs.KeyValueManager.Tell(new UpsertKeyValueCmd(actorKey, new { LastId = this.LastId }));

        }

        /// <summary>
        /// Checks the cache first. On a miss it asks the file store for the JSON file and caches
        /// the deserialized task only when the status is OK. It returns null when the ask returns
        /// null, the status is not OK, or the file is missing.
        /// </summary>
        private Task GetTask(long id)
        {
            Task task = null;


            if (!this.store.ContainsKey(id))
            {
                //Try to load from filestore
                var loadResult = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.TaskFileStore, new LoadFileCmd(id, "task", "data", LoadFileCmd.FileType.Json));
                if (loadResult != null)
                {
                    if (loadResult.Status == LoadFileResult.StatusEnum.OK)
                    {
                        task = JsonConvert.DeserializeObject<Task>(loadResult.Json);
                        this.store.Add(id, task);
                    }
                }
            }

            // This check covers both a task that was already cached and one just loaded above.
            if (this.store.ContainsKey(id))
            {
                task = this.store[id];
            }

            return task;
        }

        /// <summary>
        /// Assigns an id if the task has none, then writes it through the dictionary indexer. An
        /// insert carrying an existing id therefore replaces that task instead of failing. On an
        /// exception it replies Error with id 0.
        /// </summary>
        private void HandleInsertTaskCmd(InsertTaskCmd cmd)
        {
            try
            {
                // Only generated ids move the counter. For example, a counter of 601 gives id 602
                // and leaves the counter at 602. An id supplied by the caller leaves the counter
                // unchanged.
                if (!cmd.Task.Id.HasValue)
                {
                    LastId++;
                    long id = LastId;
                    cmd.Task.Id = id;
                }
                this.store[cmd.Task.Id.Value] = cmd.Task;
                StoreTask(cmd.Task);

                var result = new InsertTaskResult(cmd.Task.Id.Value, InsertTaskResult.StatusEnum.OK);
                Sender.Tell(result, Self);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in TaskManagerActor InsertTaskCmd", ex);
                Sender.Tell(new InsertTaskResult(0, InsertTaskResult.StatusEnum.Error), Self);
            }
        }

        /// <summary>
        /// Sets the task's status to Open and saves it. An unknown id is ignored, and no reply is
        /// sent either way.
        /// </summary>
        private void HandleOpenTaskCmd(OpenTaskCmd cmd)
        {
            try
            {
                var task = GetTask(cmd.TaskId);

                if (task != null)
                {
                    task.Status=TaskStatusEnum.Open;
                    this.store[cmd.TaskId] = task;
                    StoreTask(task);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in TaskManagerActor UpdateTaskCmd", ex);
            }
        }

        /// <summary>
        /// Sets the task's status to Completed and saves it. As with opening, an unknown id is
        /// ignored and no reply is sent.
        /// </summary>
        private void HandleCloseTaskCmd(CloseTaskCmd cmd)
        {
            try
            {
                var task = GetTask(cmd.TaskId);

                if (task != null)
                {
                    task.Status = TaskStatusEnum.Completed;
                    this.store[cmd.TaskId] = task;
                    StoreTask(task);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in TaskManagerActor UpdateTaskCmd", ex);
            }
        }

        /// <summary>
        /// Replaces the whole stored task with the one in the command. This happens only when the
        /// command's task has an id and that task already exists in the cache or the file store. No
        /// reply is sent.
        /// </summary>
        private void HandleUpdateTaskCmd(UpdateTaskCmd cmd)
        {
            try
            {
                if (cmd.Task.Id.HasValue)
                {
                    var task = GetTask(cmd.Task.Id.Value);

                    if (task != null)
                    {
                        this.store[cmd.Task.Id.Value] = cmd.Task;
                        StoreTask(cmd.Task);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in TaskManagerActor UpdateTaskCmd", ex);
            }
        }

        /// <summary>
        /// Returns tasks in one of two ways. With a TicketId, it walks the ticket's task ids and
        /// checks the permissions on each task. Without one, it asks the permissions manager for
        /// every task that the given roles can see.
        /// </summary>
        private void HandleQueryTaskCmd(QueryTaskCmd cmd)
        {
            try
            {
                List<Task> tasks = new List<Task>();
                long[] array = null;

                if (cmd.TicketId.HasValue)
                {
                    //Find all task for a ticket
                    var ticketResponse = AkkaHelper.StaticAkkaHelper.AskSync<LoadTicketResult>(ActorSystemRefs.TicketManager, new LoadTicketCmd(cmd.TicketId.Value));
                    if (ticketResponse != null)
                    {
                        if (ticketResponse.Status == LoadTicketResult.StatusEnum.OK)
                        {
                            array = ticketResponse.Ticket.TaskIdArray;
                            foreach (var taskId in array)
                            {
                                var permissionResult = AkkaHelper.StaticAkkaHelper.AskSync<QueryPermissionsOnObjectResult>(ActorSystemRefs.PermissionsManager, new QueryPermissionsOnObjectCmd("task", taskId));

                                if (permissionResult != null)
                                {
                                    if (permissionResult.Status == QueryPermissionsOnObjectResult.StatusEnum.OK)
                                    {
                                        foreach (var perm in permissionResult.QueryResult)
                                        {
                                            // Item1 of each permission entry is compared with the
                                            // caller's roles, ignoring case under the current
                                            // culture.
                                            if(cmd.Roles.Contains(perm.Item1, StringComparer.CurrentCultureIgnoreCase))
                                            {
                                                var task = GetTask(taskId);
                                                if (task == null)
                                                    continue;
                                                // A task listed on the ticket but recorded against a
                                                // different ticket is left out. The break stops
                                                // checking further permissions once the task is
                                                // added, so each task id is added at most once here.
                                                if (cmd.TicketId.Value == task.TickeId)
                                                {
                                                    tasks.Add(task);
                                                    break;
                                                }

                                            }

                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    //Find all Task based on permissions
                    var result = AkkaHelper.StaticAkkaHelper.AskSync<QueryPermissionsForUserResult>(ActorSystemRefs.PermissionsManager, new QueryPermissionsForUserCmd("task", cmd.Roles));
                    if (result != null)
                    {
                        if (result.Status == QueryPermissionsForUserResult.StatusEnum.OK)
                        {

                            // Item1 of each entry is taken as the task id. Ids whose task cannot
                            // be loaded are skipped.
                            array = result.QueryResult.Select(s => s.Item1).ToArray();
                            foreach (var item in array)
                            {
                                var task = GetTask(item);
                                if (task == null)
                                    continue;

                                tasks.Add(task);
                            }
                        }
                    }
                }

                // The reply is OK even when the ticket or permission lookup returned null or a
                // non-OK status. In that case the list is empty.
                Sender.Tell(new QueryTaskResult(tasks, QueryTaskResult.StatusEnum.OK), Self);
                
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in TaskManagerActor QueryTaskCmd", ex);
                Sender.Tell(new QueryTaskResult(null, QueryTaskResult.StatusEnum.Error), Self);
            }
        }

        /// <summary>
        /// Runs before the first message, after the constructor has set LastId from configuration.
        /// A saved counter from the key-value manager takes precedence. If there is none, the
        /// configured value is saved so the next start finds it.
        /// </summary>
        protected override void PreStart()
        {
            var response = AkkaHelper.StaticAkkaHelper.AskSync<
                Commands.KeyValueManager.QueryKeyValueResult>(ActorSystemRefs.KeyValueManager,
                new Commands.KeyValueManager.QueryKeyValueCmd(this.actorKey));
            if (response != null)
            {
                if (response.Status == Commands.KeyValueManager.QueryKeyValueResult.StatusEnum.OK)
                {
                    this.LastId = response.QueryResult.Properties.LastId;
                    return;
                }
            }

            ActorSystemRefs.KeyValueManager.Tell(new UpsertKeyValueCmd(this.actorKey, new { LastId = this.LastId }));
        }


    }
}
