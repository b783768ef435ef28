/*
 * Sets up an event calendar service by building its repositories and company manager from one
 * connection string, provider and database context. Every repository made here is given the same
 * connection string and provider.
 */
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using System.CodeDom.Compiler;
using System.DirectoryServices.AccountManagement;
using System.Linq.Dynamic;
using System.Security.AccessControl;
using System.Transactions;
using SELMELIN.Data.Repositories.Classes.Magazine.Event;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public partial class EventCalendarService
    {
        private ApplicationDbContext db { get; set; }
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private TaskActionRepository taskBuildRepo { get; set; }
        private EventCalendarRepository flightplanRepo { get; set; }
        private TaskActionDetailsRepository taskActDetailsRepo { get; set; }
        private FlightPlanExportXlsRepo fpExportXlsRepo { get; set; }
        public CompanyManager compManager { get; set; }
        /// <summary>
        /// Accepts a second connection string and provider but passes only the first pair and the
        /// context on to the three-argument constructor.
        /// </summary>
        public EventCalendarService
            (
            string dbConnString,
            string dbProvider,
            string dbConnStringFiles, string dbProviderFiles,
            ApplicationDbContext dbCtx
            )
            : this(dbConnString, dbProvider, dbCtx)
        {
        }
        public EventCalendarService
            (
            string dbConnString,
            string dbProvider,
            ApplicationDbContext dbCtx
            )
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;

            // The task action and export repositories get "task_action_id" as their third
            // argument, while the calendar and details repositories get an empty string; only the
            // task action repository also receives the shared context.
            taskBuildRepo = new TaskActionRepository(dbconnstr, dbprovider, "task_action_id", dbCtx);
            flightplanRepo = new EventCalendarRepository(dbconnstr, dbprovider, "");
            taskActDetailsRepo = new TaskActionDetailsRepository(dbconnstr, dbprovider, "");
            fpExportXlsRepo = new FlightPlanExportXlsRepo(dbconnstr, dbprovider, "task_action_id");
            // The company manager and the db field both hold the context passed in rather than a
            // new one.
            compManager = new CompanyManager(dbCtx);
            db = dbCtx;
        }

        /// <summary>
        /// Builds the service around an already created task action repository instead of from
        /// connection settings.
        /// </summary>
        public EventCalendarService(TaskActionRepository taskBuildRepo, TaskActionHeaderPersonApprovalRepository persAppRepo, TaskActionTaskRepository taskActionTaskBuildRepo, TaskMaterialRepository taskMaterialRepo)
        {
            this.taskBuildRepo = taskBuildRepo;
        }
    }
}
