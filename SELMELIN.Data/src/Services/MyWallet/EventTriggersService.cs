/*
 * Manages event triggers for a company: it saves a batch of posted triggers, searches them with
 * paging and lists trigger events for a dropdown. Saving reads each posted item twice, once as a
 * trigger and once as a history record. A history row is written only when a stored trigger's
 * status differs from the posted one, and that happens before the trigger itself is upserted.
 * Searching adds company and not-deleted filters to the caller's paging query and returns the page
 * count, the total and the rows. The save and list methods log errors and return null instead of
 * throwing.
 */
using SynoTo.Data;
using Dapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Npgsql;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Extenders;
using SelmeLin.Utilities.Services;

namespace SELMELIN.Data.Services.MyWallet
{
    public class EventTriggersService
    {
        /// <summary>
        /// Posted dates are parsed day first, then month, then a four-digit year, for example
        /// 5/3/2024.
        /// </summary>
        IsoDateTimeConverter DateOnlyConvert = new IsoDateTimeConverter() { DateTimeFormat = "d/M/yyyy" };
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private EventTriggersHistoryRepository eventTriggersHistoryRepo { get; set; }
        private EventTriggersRepository eventtriggerRepo { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="dbConnString"></param>
        /// <param name="DbProvider"></param>
        public EventTriggersService(string dbConnString, string DbProvider,string dbConnStringFiles,string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            eventtriggerRepo = new EventTriggersRepository(dbconnstr, dbprovider, "id");
            eventTriggersHistoryRepo = new EventTriggersHistoryRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// This constructor leaves notificationsSrv unset.
        /// </summary>
        public EventTriggersService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            eventtriggerRepo = new EventTriggersRepository(dbconnstr, dbprovider, "id");
            eventTriggersHistoryRepo = new EventTriggersHistoryRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes ready-made repositories, so the connection strings and the notification service
        /// stay unset.
        /// </summary>
        public EventTriggersService(EventTriggersRepository questionGroupRepo, EventTriggersHistoryRepository eventTriggersHistoryRepo) {
            this.eventtriggerRepo = questionGroupRepo;
            this.eventTriggersHistoryRepo = eventTriggersHistoryRepo;
        }

        /// <summary>
        /// The request must be indexable and have a Count, and each element's ToString must give
        /// JSON. Only the last item's upsert result is returned, and an empty request returns a new
        /// empty EventTriggersDetail.
        /// </summary>
        public EventTriggersDetail UpsertEventTriggers(dynamic request, int personID, int companyID)
        {
            try
            {
                EventTriggersDetail upsertEventTriggersDetail = new EventTriggersDetail();
                if (request.Count > 0)
                {
                    for (int i = 0; i < request.Count; i++)
                    {
                        EventTriggersDetail modifiedPostData = JsonConvert.DeserializeObject<EventTriggersDetail>(request[i].ToString(), DateOnlyConvert);

                        // The same JSON fills the history record, so it gets every field that
                        // matches the trigger's.
                        EventTriggers_HistoryDetail modifiedHistoryPostData = JsonConvert.DeserializeObject<EventTriggers_HistoryDetail>(request[i].ToString(), DateOnlyConvert);
                        // CHECK IF THE STATUS VALUE IS CHANGED
                        EventTriggers existingTriggerList = new EventTriggers();
                        // The lookup uses the logged-in user's company, not the companyID
                        // parameter.
                        existingTriggerList = eventtriggerRepo.GetExistingTriggerList(CurrentProfile.LoginUser.company, modifiedPostData.id);
                        if (existingTriggerList  != null)
                        {
                            // For example, a stored status "active" posted as "inactive" writes a
                            // history row with prev_status "active" and changed_status "inactive".
                            // Items with no stored trigger get no history.
                            if (existingTriggerList.status != modifiedPostData.status)
                            {
                                modifiedHistoryPostData.prev_status = existingTriggerList.status;
                                modifiedHistoryPostData.changed_at_row = modifiedPostData.event_title;
                                modifiedHistoryPostData.changed_status = modifiedPostData.status;
                                eventTriggersHistoryRepo.UpsertEventTriggers(modifiedHistoryPostData, personID, companyID);
                            }
                        }

                        // Each pass overwrites the result, so earlier items' results are
                        // discarded.
                        upsertEventTriggersDetail = eventtriggerRepo.UpsertEventTriggers(modifiedPostData, personID, companyID);

                    }//end for loop
                }
                return upsertEventTriggersDetail;
            }
            catch (Exception e)
            {
                // The first exception stops the loop, so later items are not processed.
                ErrorHandler.ErrorLog(e.Message, "Data:EventTriggersService:UpsertEventTriggers", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// search
        /// </summary>
        /// <param name="Paging"></param>
        /// <returns></returns>
        public object SearcEventTriggers(PagingQuery Paging, int companyID)
        {

            string filter = string.Empty;
            object responseData = 0;

            dynamic searchfilter_object = new ExpandoObject();
            int recordCount = 0;

            // These filters are added to the caller's own list, so the passed PagingQuery is
            // changed. The list then has at least two entries.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));


            // PAGINGPARAMETERS
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC") ? true : false)
            };

            if (Paging.filter.Count > 0)
            {
                // Builds the WHERE text and its parameter object from every filter node, by
                // reference. The same pair then feeds both the data and count queries.
                CATFilterAndWhere.FiltersAndWhere(ref searchfilter_object, ref filter, Paging);
                responseData = eventtriggerRepo.GetData(searchfilter_object, filter, pagingParams: pagingParams);
                recordCount = (int)eventtriggerRepo.GetTotalCount(searchfilter_object, filter, pagingParams: pagingParams);
            }
            else
            {
                recordCount = eventtriggerRepo.GetTotalCount((string)null, pagingParams);
                responseData = eventtriggerRepo.GetData((string)null, pagingParams).ToList();
            }

            // The page count is rounded up: 45 records with a page size of 10 give (45 + 9) / 10 =
            // 5 pages. This method has no try, so a non-numeric or zero page size throws to the
            // caller.
            return new k<int, int, object>(((recordCount + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize)), recordCount, responseData);
        }

        /// <summary>
        /// Get event types
        /// </summary>
        /// <returns></returns>
        public List<Generic_DropdownList> GetTriggerEventList(int company_id)
        {
            try
            {
                // Any repository exception is logged with the company ID and becomes null.
                return eventtriggerRepo.GetTriggerEventList(company_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:EventTriggersService:GetTriggerEventList", "Company ID : " + company_id);
                return null;
            }
        }

    }
}
