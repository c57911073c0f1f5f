/*
 * Keeps four in-memory caches, keyed by the command Id, for workflow contexts, form strings,
 * dashboard strings and view strings, each backed by JSON files in the TicketFileStore actor. On
 * an upsert command the handler loads the entry from its cache or, on a miss, from the file store
 * by a blocking ask. It then replaces the one payload field, writes the entry back to the cache
 * and sends a save to the file store without waiting for any result. Query commands load the same
 * way and reply to the sender with OK, NotFound or Error. Akka delivers one message at a time to
 * this actor, so the dictionaries are only touched by one handler at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow;
using Newtonsoft.Json;
using AkkaHelper;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow
{
    public class WorkflowManagerActor : ReceiveActor
    {
        public WorkflowManagerActor()
        {
            // The stores must be created here because their field declarations start them as null;
            // without this every load would throw a NullReferenceException, which each handler
            // would catch and log.
            workflowStore = new Dictionary<string, WorkflowObject>();
            viewStore = new Dictionary<string, ViewObject>();
            dashboardStore = new Dictionary<string, DashboardObject>();
            formStore = new Dictionary<string, FormObject>();
            // Upsert handlers never reply to the sender, so a caller that asks instead of tells
            // gets no answer from them.
            Receive<UpsertWorkflowCmd>(cmd => HandleUpsertWorkflowCmd(cmd));

            //Forms
            Receive<UpsertFormCmd>(cmd => HandleUpsertFormCmd(cmd));
            //Dashboards
            Receive<UpsertDashboardCmd>(cmd => HandleUpsertDashboardCmd(cmd));
            Receive<UpsertViewCmd>(cmd => HandleUpsertViewCmd(cmd));

            // Each query handler replies exactly once to Sender: in its success branch, in its
            // not-found branch or in its catch block.
            Receive<QueryWorkflowCmd>(cmd => HandleQueryWorkflowCmd(cmd));
            Receive<QueryFormCmd>(cmd => HandleQueryFormCmd(cmd));
            //Dashboards
            Receive<QueryDashboardCmd>(cmd => HandleQueryDashboardCmd(cmd));
            Receive<QueryViewCmd>(cmd => HandleQueryViewCmd(cmd));
        }

        /// <summary>
        /// The cache is updated before the save is sent, so later queries see the new value even if
        /// the file write later fails. The key, the "workflow" kind and the "info" name match the
        /// load call, so a saved entry is found again after a restart.
        /// </summary>
        private void SaveWorkflowItem(string username, WorkflowObject uo)
        {
            workflowStore[username] = uo;
            ActorSystemRefs.TicketFileStore.Tell(new SaveFileCmd(username, "workflow", "info", uo.ToJson()));
        }

        private void SaveFormItem(string username, FormObject uo)
        {
            formStore[username] = uo;
            ActorSystemRefs.TicketFileStore.Tell(new SaveFileCmd(username, "form", "info", uo.ToJson()));
        }

        /// <summary>
        /// Keyed by the dashboard id rather than a username, with the "dashboard" kind; otherwise
        /// the same cache-then-Tell sequence as the other save methods.
        /// </summary>
        private void SaveDashboardItem(string dashboardId, DashboardObject uo)
        {
            dashboardStore[dashboardId] = uo;
            ActorSystemRefs.TicketFileStore.Tell(new SaveFileCmd(dashboardId, "dashboard", "info", uo.ToJson()));
        }

        private void SaveViewItem(string username, ViewObject uo)
        {
            viewStore[username] = uo;
            ActorSystemRefs.TicketFileStore.Tell(new SaveFileCmd(username, "view", "info", uo.ToJson()));
        }

        /// <summary>
        /// Returns the cached object when present; otherwise it blocks on the file store, and the
        /// result is cached whether it came from disk or was created empty.
        /// </summary>
        private WorkflowObject LoadWorkflowCollection(string username)
        {
            if (workflowStore.ContainsKey(username))
            {
                // Return already loaded object from in memory
                return workflowStore[username];
            }
            else
            {
                // The empty object made on a miss has Data null, so a query for an unknown id ends
                // as NotFound. Because it is cached, later queries for that id do not go back to
                // the file store.
                WorkflowObject uo = null;

                // Load object from disk
                var loadTask = ActorSystemRefs.TicketFileStore.AskSync<LoadFileResult>(new LoadFileCmd(username, "workflow", "info", LoadFileCmd.FileType.Json));
                // Any status other than OK, including a missing file, falls to the empty-object
                // branch. If the stored JSON is the literal null, FromJson returns null and that
                // null is cached; the query handlers' null check covers that case.
                if (loadTask.Status == LoadFileResult.StatusEnum.OK)
                {
                    // Create object
                    uo = WorkflowObject.FromJson(loadTask.Json);
                }
                else
                {
                    // Create empty object
                    uo = new WorkflowObject();
                }

                // Update cache
                workflowStore[username] = uo;
                return uo;
            }
        }

        private FormObject LoadFormCollection(string username)
        {
            // Unlike the workflow loader, this uses a plain Ask and blocks on Wait. If the task
            // faults, Wait throws an AggregateException that the calling handler catches.
            Task<object> T = null;

            if (formStore.ContainsKey(username))
            {
                // Return already loaded object from in memory
                return formStore[username];
            }
            else
            {
                FormObject uo = null;

                // Load object from disk
                T = ActorSystemRefs.TicketFileStore.Ask(new LoadFileCmd(username, "form", "info", LoadFileCmd.FileType.Json));
                T.Wait();
                // The as cast yields null if the reply is not a LoadFileResult, and reading Status
                // then throws. The calling handler catches that exception.
                var loadTask = T.Result as LoadFileResult;
                if (loadTask.Status == LoadFileResult.StatusEnum.OK)
                {
                    // Create object
                    uo = FormObject.FromJson(loadTask.Json);
                }
                else
                {
                    // Create empty object
                    uo = new FormObject();
                }

                // Update cache
                formStore[username] = uo;
                return uo;
            }
        }

        /// <summary>
        /// Same cache-or-load sequence as the form loader, for the "dashboard" kind keyed by
        /// dashboard id.
        /// </summary>
        private DashboardObject LoadDashboardCollection(string dashboardId)
        {
            Task<object> T = null;

            if (dashboardStore.ContainsKey(dashboardId))
            {
                // Return already loaded object from in memory
                return dashboardStore[dashboardId];
            }
            else
            {
                DashboardObject uo = null;

                // Load object from disk
                T = ActorSystemRefs.TicketFileStore.Ask(new LoadFileCmd(dashboardId, "dashboard", "info", LoadFileCmd.FileType.Json));
                T.Wait();
                var loadTask = T.Result as LoadFileResult;
                if (loadTask.Status == LoadFileResult.StatusEnum.OK)
                {
                    // Create object
                    uo = DashboardObject.FromJson(loadTask.Json);
                }
                else
                {
                    // Create empty object
                    uo = new DashboardObject();
                }

                // Update cache
                dashboardStore[dashboardId] = uo;
                return uo;
            }
        }

        /// <summary>
        /// Same cache-or-load sequence, for the "view" kind keyed by view id.
        /// </summary>
        private ViewObject LoadViewCollection(string viewId)
        {
            Task<object> T = null;

            if (viewStore.ContainsKey(viewId))
            {
                // Return already loaded object from in memory
                return viewStore[viewId];
            }
            else
            {
                ViewObject uo = null;

                // Load object from disk
                T = ActorSystemRefs.TicketFileStore.Ask(new LoadFileCmd(viewId, "view", "info", LoadFileCmd.FileType.Json));
                T.Wait();
                var loadTask = T.Result as LoadFileResult;
                if (loadTask.Status == LoadFileResult.StatusEnum.OK)
                {
                    // Create object
                    uo = ViewObject.FromJson(loadTask.Json);
                }
                else
                {
                    // Create empty object
                    uo = new ViewObject();
                }

                // Update cache
                viewStore[viewId] = uo;
                return uo;
            }
        }
        
        /// <summary>
        /// The whole WFContext is replaced, not merged. A command carrying a null WFContext stores
        /// null, and later queries for that id return NotFound.
        /// </summary>
        private void HandleUpsertWorkflowCmd(UpsertWorkflowCmd cmd)
        {
            try
            {
                WorkflowObject uo = LoadWorkflowCollection(cmd.Id);
                uo.Data = cmd.WFContext;
                SaveWorkflowItem(cmd.Id, uo);
            }
            catch (Exception ex)
            {
                // Self.Path.Name prefixes the message with this actor's name. Exceptions end here
                // and are not sent back, since upserts have no reply.
                Logger.Error(Self.Path.Name + ": Unhandled exception in WorkflowManagerActor UpsertWorkflowCmd", ex);
            }
        }

        private void HandleUpsertFormCmd(UpsertFormCmd cmd)
        {
            try
            {
                // Loading before setting means any other state on a cached FormObject is kept,
                // though FormString is its only property.
                FormObject uo = LoadFormCollection(cmd.Id);
                uo.FormString = cmd.FormString;
                SaveFormItem(cmd.Id, uo);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in WorkflowManagerActor UpsertWorkflowCmd", ex);
            }
        }

        private void HandleUpsertDashboardCmd(UpsertDashboardCmd cmd)
        {
            try
            {
                // These Info lines log the entry and exit of the handler, and the next one logs
                // the full dashboard payload.
                Logger.Info(Self.Path.Name + ": HandleUpsertDashboardCmd started");
                Logger.Info(cmd.DashboardString);
                DashboardObject uo = LoadDashboardCollection(cmd.Id);
                uo.DashboardString = cmd.DashboardString;
                SaveDashboardItem(cmd.Id, uo);
                Logger.Info(Self.Path.Name + ": HandleUpsertDashboardCmd ended");
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in WorkflowManagerActor UpsertDashboardCmd", ex);
            }
        }

        private void HandleUpsertViewCmd(UpsertViewCmd cmd)
        {
            try
            {
                // The view id from the command is both the cache key and the file key.
                ViewObject uo = LoadViewCollection(cmd.Id);
                uo.ViewString = cmd.ViewString;
                SaveViewItem(cmd.Id, uo);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in WorkflowManagerActor HandleUpsertViewCmd", ex);
            }
        }

        private void HandleQueryWorkflowCmd(QueryWorkflowCmd cmd)
        {
            try
            {
                WorkflowObject uo = LoadWorkflowCollection(cmd.Id);
                // NotFound covers three cases: no file on disk, a file whose JSON was null, or a
                // stored entry whose Data is null.
                if ((uo != null) && (uo.Data != null))
                {
                    var result = new QueryWorkflowResult(uo.Data, QueryWorkflowResult.StatusEnum.OK);
                    Sender.Tell(result, Self);
                }
                else
                {
                    var result = new QueryWorkflowResult(null, QueryWorkflowResult.StatusEnum.NotFound);
                    Sender.Tell(result, Self);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in WorkflowManagerActor QueryWorkflowCmd", ex);
                // Replying with Error means a caller using Ask gets an answer instead of waiting
                // until its own timeout.
                Sender.Tell(new QueryWorkflowResult(null, QueryWorkflowResult.StatusEnum.Error), Self);
            }
        }

        private void HandleQueryFormCmd(QueryFormCmd cmd)
        {
            try
            {
                FormObject uo = LoadFormCollection(cmd.Id);
                // A FormString of null is treated as absent, while an empty string counts as found
                // and is returned with OK.
                if ((uo != null) && (uo.FormString != null))
                {
                    var result = new QueryFormResult(uo.FormString, QueryFormResult.StatusEnum.OK);
                    Sender.Tell(result, Self);
                }
                else
                {
                    var result = new QueryFormResult(null, QueryFormResult.StatusEnum.NotFound);
                    Sender.Tell(result, Self);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in WorkflowManagerActor QueryWorkflowCmd", ex);
                Sender.Tell(new QueryFormResult(null, QueryFormResult.StatusEnum.Error), Self);
            }
        }

        private void HandleQueryDashboardCmd(QueryDashboardCmd cmd)
        {
            try
            {
                DashboardObject uo = LoadDashboardCollection(cmd.Id);
                // Same three-way outcome as the workflow query, checking DashboardString instead
                // of Data.
                if ((uo != null) && (uo.DashboardString != null))
                {
                    var result = new QueryDashboardResult(uo.DashboardString, QueryDashboardResult.StatusEnum.OK);
                    Sender.Tell(result, Self);
                }
                else
                {
                    var result = new QueryDashboardResult(null, QueryDashboardResult.StatusEnum.NotFound);
                    Sender.Tell(result, Self);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in WorkflowManagerActor QueryDashboardCmd", ex);
                Sender.Tell(new QueryDashboardResult(null, QueryDashboardResult.StatusEnum.Error), Self);
            }
        }

        private void HandleQueryViewCmd(QueryViewCmd cmd)
        {
            try
            {
                ViewObject uo = LoadViewCollection(cmd.Id);
                // Same outcome rules, checking ViewString.
                if ((uo != null) && (uo.ViewString != null))
                {
                    var result = new QueryViewResult(uo.ViewString, QueryViewResult.StatusEnum.OK);
                    Sender.Tell(result, Self);
                }
                else
                {
                    var result = new QueryViewResult(null, QueryViewResult.StatusEnum.NotFound);
                    Sender.Tell(result, Self);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in WorkflowManagerActor HandleQueryViewCmd", ex);
                Sender.Tell(new QueryViewResult(null, QueryViewResult.StatusEnum.Error), Self);
            }
        }

        /// <summary>
        /// Nested private wrappers give each kind of entry a fixed JSON shape. Newtonsoft
        /// serializes the public property by name, so a workflow is stored as {"Data": ...}.
        /// </summary>
        class WorkflowObject
        {
            public WorkflowObject()
            {
                Data = null;
            }

            public WFContext Data { get; set; }

            public static WorkflowObject FromJson(string json)
            {
                var uo = JsonConvert.DeserializeObject<WorkflowObject>(json);
                return uo;
            }

            public string ToJson()
            {
                var json = JsonConvert.SerializeObject(this);
                return json;
            }
        } //cLASS

        /// <summary>
        /// Serialized with its one property name, so a DashboardString of "abc" is written as
        /// {"DashboardString":"abc"}, and FromJson reads that same shape back.
        /// </summary>
        class DashboardObject
        {
            public DashboardObject()
            {
                DashboardString = null;
            }

            public String DashboardString { get; set; }

            public static DashboardObject FromJson(string json)
            {
                DashboardObject uo = JsonConvert.DeserializeObject<DashboardObject>(json);
                return uo;
            }

            public string ToJson()
            {
                var json = JsonConvert.SerializeObject(this);
                return json;
            }
        } //DASHBOARD CLASS

        /// <summary>
        /// Wraps the view payload so it is stored as {"ViewString":...}. A default-constructed
        /// instance stands for a missing view.
        /// </summary>
        class ViewObject
        {
            public ViewObject()
            {
                ViewString = null;
            }

            public String ViewString { get; set; }

            public static ViewObject FromJson(string json)
            {
                ViewObject uo = JsonConvert.DeserializeObject<ViewObject>(json);
                return uo;
            }

            public string ToJson()
            {
                var json = JsonConvert.SerializeObject(this);
                return json;
            }
        }


        /// <summary>
        /// Wraps the form payload as {"FormString":...}. A JSON property with a different name
        /// deserializes to an object whose FormString stays null.
        /// </summary>
        class FormObject
        {
            public FormObject()
            {
                FormString = null;
            }

            public String FormString { get; set; }

            public static FormObject FromJson(string json)
            {
                FormObject uo = JsonConvert.DeserializeObject<FormObject>(json);
                return uo;
            }

            public string ToJson()
            {
                var json = JsonConvert.SerializeObject(this);
                return json;
            }
        } //cLASS
        public const string CONST_NAME = "WorkflowManagerActor";
        /// <summary>
        /// Each store maps a command Id to its loaded object. No code in this class removes
        /// entries, so every id loaded or saved stays cached for the life of the actor.
        /// </summary>
        Dictionary<string, WorkflowObject> workflowStore = null;
        Dictionary<string, FormObject> formStore = null;
        Dictionary<string, ViewObject> viewStore = null;
        Dictionary<string, DashboardObject> dashboardStore = null;

    }


}
