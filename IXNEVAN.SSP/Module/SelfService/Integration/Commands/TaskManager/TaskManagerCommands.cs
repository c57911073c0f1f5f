/*
 * Request and result messages for a task store built around the domain Task type; commands name a
 * task by id or carry a whole Task, and the load, insert and query results pair their data with a
 * status.
 */
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TaskManager
{
    using IXNEVAN.SSP.Module.SelfService.Model.Domain;

    // load
    public class LoadTaskCmd
    {
        public LoadTaskCmd(long taskId)
        {
            TaskId = taskId;
        }
        public long TaskId { get; set; }
    }
    // load result
    public class LoadTaskResult
    {
        public enum StatusEnum { OK, NotFound, Error }
        public LoadTaskResult(Task task, StatusEnum status)
        {
            Task = task;
            Status = status;
        }
        public Task Task { get; set; }
        public StatusEnum Status { get; set; }
    }
    // insert
    public class InsertTaskCmd
    {
        public InsertTaskCmd(Task task)
        {
            Task = task;
        }
        public Task Task { get; set; }
    }
    // insert result
    public class InsertTaskResult
    {
        public enum StatusEnum { OK, Error }
        public InsertTaskResult(long id, StatusEnum status)
        {
            Id = id;
            Status = status;
        }
        public long Id { get; set; }
        public StatusEnum Status { get; set; }
    }
    // update
    public class UpdateTaskCmd
    {
        public UpdateTaskCmd(Task task)
        {
            Task = task;
        }

        public Task Task { get; set; }
    }
    // open
    public class OpenTaskCmd
    {
        /// <summary>
        /// Open and close take int ids while load and delete take long ones, so callers holding a
        /// long id must narrow it.
        /// </summary>
        public OpenTaskCmd(int taskId)
        {
            TaskId = taskId;
        }
        public int TaskId { get; set; }
    }
    // close
    public class CloseTaskCmd
    {
        public CloseTaskCmd(int taskId)
        {
            TaskId = taskId;
        }
        public int TaskId { get; set; }
    }
    // query
    public class QueryTaskCmd
    {
        /// <summary>
        /// TicketId is assigned only when a value is given, so QueryTaskCmd(q, roles) carries a
        /// null TicketId.
        /// </summary>
        public QueryTaskCmd(string query, string[] roles, long? ticketId = null)
        {
            Query = query;
            Roles = roles;
            if (ticketId.HasValue)
                TicketId = ticketId;
        }
        public string Query { get; set; }
        public long? TicketId { get; set; }
        public string[] Roles { get; set; }
    }
    // query result
    public class QueryTaskResult
    {
        public enum StatusEnum { OK, Error }
        public QueryTaskResult(List<Task> queryResult, StatusEnum status)
        {
            QueryResult = queryResult;
            Status = status;
        }
        public List<Task> QueryResult { get; set; }
        public StatusEnum Status { get; set; }
    }
    // delete
    public class DeleteTaskCmd
    {
        public DeleteTaskCmd(long id)
        {
            Id = id;
        }
        public long Id { get; set; }
    }

    // delete
    public class DeleteAllTasksCmd
    {
        public DeleteAllTasksCmd(long ticketId)
        {
            TicketId = ticketId;
        }
        public long TicketId { get; set; }
    }
}
