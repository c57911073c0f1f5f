/*
 * Contract for tasks that belong to tickets. It has the same members as IOldTaskService except
 * that test takes no tenant key: delete with the SharePoint headers model, send an event by ticket
 * id, task id and tenant key, save, fetch by id, list a ticket's tasks and list the open custom
 * tasks. Model.Domain.Task is written out because a bare Task here names the enclosing
 * Services.Task namespace.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TaskManager;
using IXNEVAN.SSP.Model.Models;
using IXNEVAN.SSP.Module.SelfService.Integration.Model;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Model.Index;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;
using IXNEVAN.SSP.Module.SelfService.Services.MsgInOut;
using IXNEVAN.SSP.Module.SelfService.Services.Task;

using IXNEVAN.SSP.Module.SelfService.Services.Workflow;
using IXNEVAN.SSP.Model.Interfaces;
using MongoDB.Bson;
using Newtonsoft.Json.Linq;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using Newtonsoft.Json;

namespace IXNEVAN.SSP.Module.SelfService.Services.Task
{
    public interface ITaskService
    {
        void DeleteTask(long taskId, SharePointHeadersModel getSpRequestInfo);
        void SendTaskEvent(long ticketId, long taskId, string taskEvent, string tenantKey);
        /// <summary>
        /// SaveTask returns a domain task, so the caller gets a task object back after saving.
        /// </summary>
        Model.Domain.Task SaveTask(Model.Domain.Task task);
        Model.Domain.Task GetTask(long id);
        List<Model.Domain.Task> GetByTicketId(SharePointHeadersModel sharePointHeadersModel, long TicketId);
        List<Model.Domain.Task> GetOpenCustomTasks();
        void test();
    }
}
