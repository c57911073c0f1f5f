/*
 * Workflow store messages in four families, namely workflow contexts, forms, views and dashboards,
 * each with an upsert command, a query command and a result, with the commands keyed by a string
 * id. Contexts travel as WFContext objects, while forms, views and dashboards travel as plain
 * strings.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow
{
    // insert or update (upsert)
    public class UpsertWorkflowCmd
    {
        /// <summary>
        /// Integration.Actors.Workflow.WFContext here and Actors.Workflow.WFContext on the property
        /// both resolve through the enclosing namespaces to the same type.
        /// </summary>
        public UpsertWorkflowCmd(string id, Integration.Actors.Workflow.WFContext context)
        {
            WFContext = context;
            Id = id;
        }

        public Actors.Workflow.WFContext WFContext { get; set; }
        public string Id { get; set; }
    }
    // query
    public class QueryWorkflowCmd
    {
        public QueryWorkflowCmd(string id)
        {
            Id = id;
        }
        public string Id { get; set; }
    }
    // query result
    public class QueryWorkflowResult
    {
        public enum StatusEnum { OK, NotFound, Error }
        /// <summary>
        /// Nothing here ties the context to the status, so a context can accompany any status;
        /// Status is what tells OK, NotFound and Error apart.
        /// </summary>
        public QueryWorkflowResult(Actors.Workflow.WFContext context, StatusEnum status)
        {
            QueryResult = context;
            Status = status;
        }
        public Actors.Workflow.WFContext QueryResult { get; set; }
        public StatusEnum Status { get; set; }
    }
    // insert or update (upsert)
    public class UpsertFormCmd
    {
        /// <summary>
        /// The form is kept as a single string, and this code does no parsing or validation of its
        /// content.
        /// </summary>
        public UpsertFormCmd(string id, string formString)
        {
            FormString = formString;
            Id = id;
        }

        public string FormString { get; set; }
        public string Id { get; set; }
    }
    // query
    public class QueryFormCmd
    {
        public QueryFormCmd(string id)
        {
            Id = id;
        }
        public string Id { get; set; }
    }
    // query result
    public class QueryFormResult
    {
        public enum StatusEnum { OK, NotFound, Error }
        /// <summary>
        /// Same shape as the view and dashboard results: a string plus a three-way status.
        /// </summary>
        public QueryFormResult(string formString, StatusEnum status)
        {
            FormString = formString;
            Status = status;
        }
        public string FormString { get; set; }
        public StatusEnum Status { get; set; }
    }
    // insert or update (upsert)
    public class UpsertViewCmd
    {
        /// <summary>
        /// Id is a string here, not the long ids used by the ticket and task commands.
        /// </summary>
        public UpsertViewCmd(string id, string viewString)
        {
            ViewString = viewString;
            Id = id;
        }

        public string ViewString { get; set; }
        public string Id { get; set; }
    }
    // query
    public class QueryViewCmd
    {
        public QueryViewCmd(string id)
        {
            Id = id;
        }
        public string Id { get; set; }
    }
    // query result
    public class QueryViewResult
    {
        public enum StatusEnum { OK, NotFound, Error }
        public QueryViewResult(string viewString, StatusEnum status)
        {
            ViewString = viewString;
            Status = status;
        }
        public string ViewString { get; set; }
        public StatusEnum Status { get; set; }
    }
    // insert or update (upsert)
    public class UpsertDashboardCmd
    {
        /// <summary>
        /// Mirrors the form and view upserts: the constructor takes the id first, then the content
        /// string.
        /// </summary>
        public UpsertDashboardCmd(string id, string dashboardString)
        {
            DashboardString = dashboardString;
            Id = id;
        }

        public string DashboardString { get; set; }
        public string Id { get; set; }
    }
    // query
    public class QueryDashboardCmd
    {
        public QueryDashboardCmd(string id)
        {
            Id = id;
        }
        public string Id { get; set; }
    }
    // query result
    public class QueryDashboardResult
    {
        public enum StatusEnum { OK, NotFound, Error }
        public QueryDashboardResult(string dashboardString, StatusEnum status)
        {
            DashboardString = dashboardString;
            Status = status;
        }
        public string DashboardString { get; set; }
        public StatusEnum Status { get; set; }
    }
}
