using Akka.Routing;
using Akka.Actor;
using Autofac;
using Autofac.Integration.WebApi;
using IXNEVAN.SSP.Common.Configuration;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Activity;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.AzureSearchManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Condition;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.TaskManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.TicketManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.EntityManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.FileManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.IndexManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.KeyValueManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.LogManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Mail;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Monitoring;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.PermissionsManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.QueueManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.SearchManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.TabularDataManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Tickets;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.UserManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Wait;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.BlobStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Custom;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Mail;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.ExchangeMailManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Scheduler;
using IXNEVAN.SSP.Module.SelfService.Integration.Actors.UpdateTicket;
using IXNEVAN.SSP.Module.SelfService.Services.EmployeeService;
using IXNEVAN.SSP.Module.SelfService.Services.JavaScript;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;
using IXNEVAN.SSP.Module.SelfService.Services.MsgInOut;
using IXNEVAN.SSP.Module.SelfService.Services.PdfGenerator;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using IXNEVAN.SSP.Module.SelfService.Services.Workflow;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Web.Http;
using Task = IXNEVAN.SSP.Module.SelfService.Services.Task;

namespace IXNEVAN.SSP.Module.SelfService
{
    /// <summary>
    /// Found by MEF as an IBootstrapper, this registers the module's controllers, services and
    /// actors with Autofac. ActorFactoryService creates actors through the DI extension, so any
    /// actor type it creates must be registered here to resolve.
    /// </summary>
    [Export(typeof(IBootstrapper))]
    public class Bootstrapper : IBootstrapper
    {
        public void RegisterDependencies(ContainerBuilder builder)
        {
            // Controllers from this assembly get one instance per lifetime scope, which under Web
            // API is one per request.
            builder.RegisterApiControllers(System.Reflection.Assembly.GetExecutingAssembly()).InstancePerLifetimeScope();

            // Services
            builder.RegisterType<SmtpSendMailService2>().As<ISmtpSendMailService2>().SingleInstance();
            builder.RegisterType<WorkflowService>().As<IWorkflowService>().InstancePerLifetimeScope();
            // SingleInstance services live for the whole process and are shared by every caller.
            // An InstancePerLifetimeScope dependency they take is resolved once from the root
            // scope and kept.
            builder.RegisterType<MsgInOutService>().As<IMsgInOutService>().SingleInstance();
            builder.RegisterType<Services.Mail.MailLogService>().As<IOldMailLogService>().SingleInstance();
            builder.RegisterType<Services.Ticket.TicketService>().As<IOldTicketService>().SingleInstance();

            // Older and actor-based services sit behind different interfaces, so both kinds can be
            // resolved side by side.
            builder.RegisterType<Services.Task.ActorTaskService>().As<Task.ITaskService>().SingleInstance();
            builder.RegisterType<Services.Ticket.ActorTicketService>().As<ITicketService>().SingleInstance();
            builder.RegisterType<Services.Mail.ActorMailLogService>().As<IMailLogService>().SingleInstance();

            // Actors
            builder.RegisterType<LogManagerActor>();
            // Actors use Autofac's default lifetime, a new instance per resolve. That gives each
            // actor incarnation its own object; a shared lifetime would hand one object to several
            // actors.
            builder.RegisterType<IndexManagerActor>();
            builder.RegisterType<FileManagerActor>();
            builder.RegisterType<UserManagerActor>();
            builder.RegisterType<FileStoreActor>();
            builder.RegisterType<BlobStoreActor>();
            builder.RegisterType<QueueManagerActor>();
            builder.RegisterType<TabularDataManagerActor>();
            builder.RegisterType<KeyValueManagerActor>();
            builder.RegisterType<TaskManagerActor>();
            builder.RegisterType<TicketManagerActor>();
            builder.RegisterType<EntityManagerActor>();
            builder.RegisterType<SearchManagerActor>();
            builder.RegisterType<AzureSearchManagerActor>();
            builder.RegisterType<PermissionsManagerActor>();
            builder.RegisterType<MonitoringManagerActor>();
            builder.RegisterType<WorkflowManagerActor>();

            builder.RegisterType<PdfGeneratorService>().As<IPdfGeneratorService>().InstancePerLifetimeScope();

            builder.RegisterType<JavaScriptService>().As<IJavaScriptService>().InstancePerLifetimeScope();

            // Employee
            builder.RegisterType<EmployeeService>().As<IEmployeeService>().InstancePerLifetimeScope();

            // Test versions
            builder.RegisterType<TestMailAddressService>().As<IMailAddressService>().InstancePerLifetimeScope();
            // These are the only bindings shown for the three mail interfaces, so resolving them
            // yields the test types.
            builder.RegisterType<TestMailReceiverService>().As<IMailReceiverService>().InstancePerLifetimeScope();
            builder.RegisterType<TestMailTemplateService>().As<IMailTemplateService>().InstancePerLifetimeScope();

            builder.RegisterType<MailNotificationProcessor>();
            builder.RegisterType<TicketProcessor>();

            builder.RegisterType<CreateMailMessageActor>();
            builder.RegisterType<ReadMsgInActor>();

            builder.RegisterType<CreateTaskActor>();

            builder.RegisterType<ConditionActor>();
            builder.RegisterType<WaitActor>();
            builder.RegisterType<WorkflowActor>();
            builder.RegisterType<MailLogActor>();

            builder.RegisterType<SmtpSendMailActor>();

            builder.RegisterType<CustomCodeActor>();
            builder.RegisterType<UpdateTicketActor>();

            // WakeupSchedulerActor, ExchangeMailManagerActor and ReadMsgInActor are created by
            // ScheduleReadMsgInInitializer, so they must stay registered.
            builder.RegisterType<WakeupSchedulerActor>();
            builder.RegisterType<SchedulerActor>();
            builder.RegisterType<ScheduleObjectActor>();
            builder.RegisterType<ScheduleNotifyActor>();
            builder.RegisterType<ExchangeMailManagerActor>();
        }

        public int Order
        {
            get
            {
                return 9;
            }
        }
    }
}
