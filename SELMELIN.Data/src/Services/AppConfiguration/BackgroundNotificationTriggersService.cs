/*
 * Handles background notification triggers for a company by passing work to
 * BackgroundNotificationTriggersRepository. A batch of JSON trigger items can be upserted, a paged
 * and filtered search always narrowed to the company's non-deleted rows can be run, and a dropdown
 * list can be fetched. The upsert and the dropdown log exceptions and return null, while the
 * search lets exceptions reach the caller.
 */
using BTInfra.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SELMELIN.POCOs;
using SELMELIN.POCOs.AppConfiguration;
using SELMELIN.Data.Repositories.Classes.AppConfiguration;
using SELMELIN.Data.Services.CAT;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.AppConfiguration
{
    public class BackgroundNotificationTriggersService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private BackgroundNotificationTriggersRepository backgroundNotificationTriggersRepo { get; set; }

        /// <summary>
        /// Lets incoming trigger JSON give dates as day/month/year, which is the format
        /// DeserializeObject applies in UpsertEventTriggers.
        /// </summary>
        private IsoDateTimeConverter DateOnlyConvert = new IsoDateTimeConverter { DateTimeFormat = "d/M/yyyy" };

        /// <summary>
        /// Construction and Set Paramemters
        /// </summary>
        public BackgroundNotificationTriggersService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            backgroundNotificationTriggersRepo = new BackgroundNotificationTriggersRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public BackgroundNotificationTriggersService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            backgroundNotificationTriggersRepo = new BackgroundNotificationTriggersRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Connection strings stay null here, and the repository is used as given.
        /// </summary>
        public BackgroundNotificationTriggersService(BackgroundNotificationTriggersRepository questionGroupRepo)
        {
            backgroundNotificationTriggersRepo = questionGroupRepo;
        }
        public ManageBackgroundNotificationTriggersDetail UpsertEventTriggers(dynamic request, int personID, int companyID)
        {
            try
            {
                ManageBackgroundNotificationTriggersDetail result = new ManageBackgroundNotificationTriggersDetail();

                // An empty request returns a new, empty detail object rather than null.
                if (request.Count > 0)
                {
                    for (int i = 0; i < request.Count; i++)
                    {
                        // Each element is turned back into JSON text and deserialized on its own,
                        // so one malformed item throws and lands in the catch below.
                        ManageBackgroundNotificationTriggersDetail detail = Newtonsoft.Json.JsonConvert.DeserializeObject<ManageBackgroundNotificationTriggersDetail>(request[i].ToString(), DateOnlyConvert);
                        // The items are upserted in order, and result is overwritten each time, so
                        // only the last item's outcome is returned.
                        result = backgroundNotificationTriggersRepo.UpsertEventTriggers(detail, personID, companyID);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Items upserted before the failing one are not undone here, and null tells the
                // caller something went wrong.
                ErrorHandler.ErrorLog(ex.Message, "Data:EventTriggersService:UpsertEventTriggers", "Company ID |" + companyID);
                return null;
            }
        }
        public dynamic SearcEventTriggers(PagingQuery Paging, int companyID)
        {
            string queryCondition = string.Empty;
            dynamic triggers = 0;
            dynamic filterCondition = new ExpandoObject();
            int getTotalCount = 0;
            // These filters are appended to the caller's Paging.filter list, so the same
            // PagingQuery object carries them afterwards.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // int.Parse throws on a pageIndex or pageSize that is not numeric, and nothing here
            // catches it.
            var param = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC" ? true : false),
            };
            if (Paging.filter.Count > 0) //If Filters are added
            {
                // Builds the parameter object and the WHERE text from the filters, which the data
                // query and the count query both use.
                CATFilterAndWhere.FiltersAndWhere(ref filterCondition, ref queryCondition, Paging);

                triggers = backgroundNotificationTriggersRepo.GetData(filterCondition, queryCondition, pagingParams: param);
                getTotalCount = backgroundNotificationTriggersRepo.GetTotalCount(filterCondition, queryCondition, pagingParams: param);
            }
            else
            {
                getTotalCount = backgroundNotificationTriggersRepo.GetTotalCount((string)null, param);
                triggers = backgroundNotificationTriggersRepo.GetData((string)null, param).ToList();
            }
            return new
            {
                PageCount = (getTotalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                TotalCount = getTotalCount,
                TableData = triggers
            };
        }
        public List<Generic_DropdownList> GetTriggerEventList(int company_id)
        {
            try
            {
                // Failures are logged and turned into null, so callers must check for null before
                // binding the list.
                return backgroundNotificationTriggersRepo.GetTriggerNotificationList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:EventTriggersService:GetTriggerEventList", "Company ID : " + company_id);
                return null;
            }
        }
    }
}
