/*
 * Supplies the notification category dropdown list for a company by delegating to
 * NotificationCategoryRepository. Its constructors follow the same three forms as the other
 * Magazine services. Unlike those services, its one method has no try/catch, so repository
 * exceptions reach the caller.
 */
using BTInfra.Data;
using log4net.Core;
using Newtonsoft.Json;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System.Collections.Generic;

namespace SELMELIN.Data.Services.Magazine
{
    public class NotificationCategoryService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private NotificationCategoryRepository notificationCategoryRepo { get; set; }

        /// <summary>
        /// The category repository uses the main connection, and the notification service uses the
        /// files connection.
        /// </summary>
        public NotificationCategoryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            notificationCategoryRepo = new NotificationCategoryRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public NotificationCategoryService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            notificationCategoryRepo = new NotificationCategoryRepository(dbconnstr, dbprovider, "id");
        }

        public NotificationCategoryService(NotificationCategoryRepository notificationCategoryRepo)
        {
            this.notificationCategoryRepo = notificationCategoryRepo;
        }

        public List<Generic_DropdownList> GetNotificationBatchCategoryList(int companyId)
        {
            // There is no error handling here, so any exception from the repository propagates to
            // the caller.
            return notificationCategoryRepo.GetNotificationBatchCategoryList(companyId);
        }
    }
}
