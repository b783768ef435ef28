using SELMELIN.Data;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Magazine.Events;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using SynoTo.Data;
using SELMELIN.Data.Repositories.Classes.Magazine.Event;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.Magazine.Event
{
    /// <summary>
    ///  service class for CRUD Operation on Event Requests
    /// </summary>
    public class EventRequestService
    {
        #region "Variables"

            /// <summary>
            /// Connections tring
            /// </summary>
            private string dbconnstr { get; set; }
            /// <summary>
            /// database provider
            /// </summary>
            private string dbprovider { get; set; }
            private NotificationService notificationsSrv { get; set; }

            /// <summary>
            /// Event request repository
            /// </summary>
            private EventRequestRepository eventRequestRepo { get; set; }

        #endregion

        #region "Constructors"


        /// <summary>
        /// Constructor to initialize service
        /// </summary>
        /// <param name="dbConnString">Event Request Database Connection String</param>
        /// <param name="DbProvider">Database Provider</param>
        public EventRequestService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            // "id" is passed to the repository together with the connection string and provider.
            eventRequestRepo = new SELMELIN.Data.Repositories.Classes.Magazine.Event.EventRequestRepository(dbconnstr, dbprovider, "id");
            // Only this constructor creates the notification service, from a separate connection
            // string and provider. In the other constructors notificationsSrv stays null.
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        /// <summary>
        /// Constructor to initialize service
        /// </summary>
        /// <param name="dbConnString">Event Request Database Connection String</param>
        /// <param name="DbProvider">Database Provider</param>
        public EventRequestService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            eventRequestRepo = new SELMELIN.Data.Repositories.Classes.Magazine.Event.EventRequestRepository(dbconnstr, dbprovider, "id");
        }


        /// <summary>
        ///  Constructor to intialize unit test services.
        /// </summary>
        /// <param name="questionGroupRepo">Respository</param>
        public EventRequestService(EventRequestRepository questionGroupRepo)
        {
            // Connection string and provider stay null here, so only members that go through the
            // injected repository work.
            eventRequestRepo = questionGroupRepo;
        }



        public void UpdateEventReq(int id, int event_id)
        {
            eventRequestRepo.UpdateEventReq(id, event_id);
        }



        public void UpdateEventReqstatus(int id)
        {
            eventRequestRepo.UpdateEventReqstatus(id);
        }

        #endregion

        #region "CRUD"

        /// <summary>
        /// Service to insert/update records in database
        /// </summary>
        /// <param name="data">New or updated Event Request data</param>
        /// <param name="personID">Person ID</param>
        /// <param name="companyID">Person company ID</param>
        /// <returns>New or updated Event Request data</returns>
        public EventRequest_Detail UpsertRewardTypeGroup(EventRequest_Detail data, int personID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                return eventRequestRepo.UpsertEventRequest(data, personID, companyID, loginInfo);
            }
            catch (Exception ex)
            {
                //send log error functionality
                ErrorHandler.ErrorLog(ex.Message, "Data:RewardTypeGroupService:UpsertRewardTypeGroup", "Company ID |" + companyID);
                // Null means the save failed and the error was logged. The exception is not
                // rethrown.
                return null;
            }
        }


        /// <summary>
        /// Deletes the event request record. This is an actual deletion to the database. Please use with caution!
        /// </summary>
        /// <param name="id">The unique identifier for the record</param>
        public int DeleteRewardTypeGroup(int id)
        {
            try
            {
                return eventRequestRepo.DeleteEventRequest(id);
            }
            catch (Exception ex)
            {
                //send log error functionality
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:DeleteRewardTypeGroup", "question Group ID : " + id);
                // Zero is returned both on failure and when the repository reports nothing
                // deleted.
                return 0;
            }
        }


        public int ApproveRequest(int id)
        {
            try
            {
                return eventRequestRepo.ApproveRequest(id);
            }
            catch (Exception ex)
            {
                //send log error functionality
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:DeleteRewardTypeGroup", "question Group ID : " + id);
                // Zero on failure. The log entry reuses the delete method's source label.
                return 0;
            }
        }

        public int RejectRequest(int id)
        {
            try
            {
                return eventRequestRepo.RejectRequest(id);
            }
            catch (Exception ex)
            {
                //send log error functionality
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:RejectRequest", "question Group ID : " + id);
                // Zero on failure, after logging.
                return 0;
            }
        }

        public List<EventRequest_Detail> GetEventDetail(int id)
        {
            try
            {
                return eventRequestRepo.GetEventDetails(id);
            }
            catch (Exception ex)
            {
                //send log error functionality
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:GetEventDetail", " ID : " + id);
                // Null on failure, so it is distinct from an empty result.
                return null;
            }
        }

        public List<EventRequest> IsExist_List(string title)
        {
            try
            {
                //Pass filters to make sure only the matching records that are not deleted are returned
                return eventRequestRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                //send log error functionality
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:IsExist_List", "");
                // Callers get null on failure, not an empty list, so they must check for null
                // before counting matches.
                return null;
            }
        }

        /// <summary>
        /// Service to retrieve a list of the records in the dropdowns.
        /// </summary>
        /// <param name="company_id">Person company ID</param>
        /// <returns>Generic list object containing the id, code and short desc</returns>
        public List<Generic_DropdownList> GetRewardTypeGroupList(int company_id)
        {
            try
            {
                return eventRequestRepo.GetEventRequestList(company_id);
            }
            catch (Exception ex)
            {
                //send log error functionality
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:GetRewardTypeGroupList", "Company ID : " + company_id);
                // Null on failure, after logging with the company ID.
                return null;
            }
        }

        public List<Generic_DropdownList> GetRewardTypeGroupList_ByID(int company_id)
        {
            try
            {
                return eventRequestRepo.GetEventRequestList_ByID(company_id);
            }
            catch (Exception ex)
            {
                //send log error functionality
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:GetRewardTypeGroupList", "Company ID : " + company_id);
                // Null on failure. The log entry uses the same source label as
                // GetRewardTypeGroupList.
                return null;
            }
        }

        /// <summary>
        /// Retrieves a list given a paging query.
        /// </summary>
        /// <param name="Paging">Paging parameters</param>
        /// <param name="companyID">Person company ID</param>
        /// <returns>0=total pages, 1=number of records, R=list of records</returns>
        public object SearchRewardTypeGroup(PagingQuery Paging, int companyID,int persion_id, LoginInfo loginInfo)
        {
            string filter = string.Empty;
            dynamic filteredData = null;
            dynamic filterParams = new ExpandoObject();
            int total = 0;
           
            //we only want to see records that match company
            if(persion_id ==0)
            { 
            // With no person given, the search is narrowed to the company, status 0 and not
            // deleted. These nodes are appended to the caller's Paging.filter list, so the same
            // PagingQuery passed twice collects duplicate filters.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("0", "status", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            }
            else
            { 
                // With a person given, the search is narrowed to records that person created in
                // the company, of any status, still not deleted.
                Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
                Paging.filter.Add(new FilterNode(persion_id.ToString(), "create_user", "equals", ""));
                Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            }
            // pageIndex and pageSize are parsed from strings, and non-numeric text throws
            // FormatException. Unlike the CRUD methods, this search does not catch it.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { ResolveSortColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            // Always true here, because company filters were just added above. The unfiltered
            // branch below is therefore never taken from this method.
            if (Paging.filter.Count > 0)
            {
                CATFilterAndWhere.FiltersAndWhere(ref filterParams, ref filter, Paging);
                filteredData = eventRequestRepo.GetData(filterParams, filter, pagingParams: pagingParams);
                total = eventRequestRepo.GetTotalCount(filterParams, filter, pagingParams: pagingParams);
            }
            else
            {
                //Return all results. Include all search criteria for scope of records.
                total = eventRequestRepo.GetTotalCount(null, pagingParams);
                filteredData = eventRequestRepo.GetData(null, pagingParams).ToList();
            }

            if (filteredData != null)
            {
                foreach (var x in filteredData)
                {
                    // Records without an event time are left untouched, so the converter never
                    // receives null.
                    if (x.event_date_time != null)
                    {
                        // Event times come back in UTC and are rewritten in place to the user's
                        // time zone from loginInfo. Applying this twice to the same objects would
                        // shift the time twice.
                        x.event_date_time = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, x.event_date_time);
                    }
                }
            }

            // Ceiling division: pages = (total + size - 1) / size, so 45 records at size 20 give
            // (45 + 19) / 20 = 3 pages, and 0 records give 0 pages. A page size of zero makes
            // int.Parse succeed but this division throws.
            return new { total_pages = (total + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), total_records = total, data = filteredData };
        }

        /// <summary>
        /// Retrieves a list given a paging query.
        /// </summary>
        /// <param name="Paging">Paging parameters</param>
        /// <param name="companyID">Person company ID</param>
        /// <returns>0=total pages, 1=number of records, R=list of records</returns>
        public object SearchAllRewardTypeGroup(PagingQuery Paging, int companyID, int persion_id, LoginInfo loginInfo)
        {
            string filter = string.Empty;
            dynamic filteredData = null;
            dynamic filterParams = new ExpandoObject();
            int total = 0;

            // Only the company is enforced here, with no status, creator or deleted filter, so
            // deleted and non-pending requests in the company are returned too.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { ResolveSortColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            // Always true after the company filter above, as in SearchRewardTypeGroup.
            if (Paging.filter.Count > 0)
            {
                CATFilterAndWhere.FiltersAndWhere(ref filterParams, ref filter, Paging);
                filteredData = eventRequestRepo.GetData(filterParams, filter, pagingParams: pagingParams);
                total = eventRequestRepo.GetTotalCount(filterParams, filter, pagingParams: pagingParams);
            }
            else
            {
                //Return all results. Include all search criteria for scope of records.
                total = eventRequestRepo.GetTotalCount(null, pagingParams);
                filteredData = eventRequestRepo.GetData(null, pagingParams).ToList();
            }

            if(filteredData != null)
            {
                foreach(var x in filteredData)
                {
                    if (x.event_date_time != null)
                    {
                        // Converts UTC event times to the user's zone in place. Skipped when the
                        // value is null.
                        x.event_date_time = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, x.event_date_time);
                    }
                }
            }

            // Same ceiling division as SearchRewardTypeGroup: 45 records at size 20 give 3 pages.
            return new { total_pages = (total + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), total_records = total, data = filteredData };
        }

        /// <summary>
        /// Maps the requested sort field to a column of the event request record, defaulting to id.
        /// </summary>
        private static string ResolveSortColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField))
            {
                return "id";
            }
            // Only a property name of EventRequest, matched without regard to case, may reach the
            // order-by clause. Unknown or empty names fall back to id, so raw request text never
            // becomes a column name.
            var match = typeof(EventRequest).GetProperties().FirstOrDefault(p => string.Equals(p.Name, sortField, StringComparison.OrdinalIgnoreCase));
            return match != null ? match.Name : "id";
        }
        #endregion

    }
}
