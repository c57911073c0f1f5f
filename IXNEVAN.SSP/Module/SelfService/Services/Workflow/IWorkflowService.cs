/*
 * Holds two contracts for workflow processes, each named by string guids and a tenant key.
 * IWorkflowService loads one process, or an array of the next ones, for a document type and
 * workflow. IWorkflowService2 publishes a process as a form, view or dashboard.
 */
using Akka.Actor;
using Akka.Util.Internal;
using Autofac;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands;
using IXNEVAN.SSP.Module.SelfService.Integration.Model;
using IXNEVAN.SSP.Module.SelfService.Model.Requests;

namespace IXNEVAN.SSP.Module.SelfService.Services.Workflow
{
    public interface IWorkflowService
    {

        WorkflowProcessModelWithParent[] LoadNextProcess(string documentType, string workflowGuid, string tenantKey, string processGuid = null);
        WorkflowProcessModelWithParent LoadProcess(string documentType, string workflowGuid, string processGuid, string tenantKey);
    }

    public interface IWorkflowService2
    {
        void PublishForm(string processGuid, string tenantKey);
        void PublishView(string processGuid, string tenantKey);
        void PublishDashboard(string processGuid, string tenantKey);
    }
}
