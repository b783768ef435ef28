/*
 * Reads and writes event requests: reads go through mag_event_request_view with paging tokens, and
 * writes target mag_event_request. UpsertEventRequest combines the submitted date with separate
 * hour and minute fields and converts the result from the user's time zone to UTC. It then stamps
 * audit fields and hands off to the base Insert or Update. The approval flow moves through status
 * values: ApproveRequest sets 1 with 'Approved', RejectRequest sets -1 with 'Rejected',
 * UpdateEventReqstatus sets 2, and UpdateEventReq records the linked mag_event_id. Deletion
 * through DeleteEventRequest only sets is_deleted, which GetEventRequestList excludes.
 */
namespace SELMELIN.Data.Repositories.Classes.Magazine.Event
{
    using BTInfra.Data.Dapper;
    using SELMELIN.POCOs;
    using SELMELIN.POCOs.Magazine.Events;
    using SELMELIN.POCOs.Helpers;
    using System.Collections.Generic;
    using System.Linq;
    using System;

    public class EventRequestRepository : DapperRepository<EventRequest>
    {
        public EventRequestRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        { }

        public EventRequestRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        { }

        public override string selectSql
        {
            get
            {
                // Reading the view rather than the table, with {page_offset} and {page_limit}
                // tokens, lets listings be paged. countSql counts the same view so totals match.
                return @"SELECT	* FROM mag_event_request_view {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_event_request_view {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_event_request(title,description,create_date,create_user,last_update,last_user,company_id,is_deleted,duration,event_date_time,place)
						VALUES (:title,:description,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:duration,:event_date_time,:place)
                        RETURNING id,title,description,create_date,create_user,last_update,last_user,company_id,is_deleted,duration,event_date_time,place;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only title, description, duration, event_date_time and place are written. Audit
                // columns, company_id and is_deleted keep their stored values.
                return @"UPDATE mag_event_request 
                            SET title=:title, 
                                description=:description,
                                duration=:duration,
                                event_date_time=:event_date_time,
                                place=:place
                         WHERE id=:id
                            RETURNING id,title,description,create_date,create_user,last_update,last_user,company_id,is_deleted,duration,event_date_time,place;";
            }
        }


        public override string deleteSql
        {
            get
            {
                // A hard delete by id, unlike DeleteEventRequest, which only flags the row.
                return "DELETE FROM mag_event_request WHERE id=:id;";
            }
        }

        public EventRequest_Detail UpsertEventRequest(EventRequest_Detail data, int personID, int companyID, LoginInfo loginInfo)
        {
            EventRequest dataID = new EventRequest();
            try
            {
                if (data.id == 0)
                {
                    // Keeps only the calendar date and adds the picked time, so a date at any time
                    // of day with Hours 14 and Minute 30 becomes that day at 14:30. The next line
                    // treats that as local to loginInfo.timezonecode and converts it to UTC.
                    data.event_date_time = data.event_date_time.Date.AddHours(data.Hours).AddMinutes(data.Minute);
                    data.event_date_time = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.event_date_time).Value;
                    // A new request is owned by companyID and starts not deleted. personID is
                    // recorded as both creator and last editor.
                    data.company_id = companyID;
                    data.create_date = DateTime.Now;
                    data.create_user = personID;
                    data.last_update = DateTime.Now;
                    data.last_user = personID;
                    data.is_deleted = false;
                    var info = new EventRequest(data);
                    dataID = this.Insert(info);
                  
                }
                else
                {
                    // Existing requests get the same date-and-time combination and UTC conversion,
                    // so local Hours and Minute must be sent on every save, not only on create.
                    data.event_date_time = data.event_date_time.Date.AddHours(data.Hours).AddMinutes(data.Minute);
                    data.event_date_time = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.event_date_time).Value;
                    data.last_update = DateTime.Now;
                    data.last_user = personID;
                    var info = new EventRequest(data);
                    dataID = this.Update(info);
                   
                }
            }
            catch (Exception)
            {
                // The rethrow passes any failure from the conversion, Insert or Update to the
                // caller unchanged.
                throw;
            }
            // The row returned by Insert or Update is wrapped back into the detail type.
            return new EventRequest_Detail(dataID);
        }

        public int DeleteEventRequest(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                // Soft delete: the row stays in the table with is_deleted set to true.
                query = string.Format(@"UPDATE mag_event_request SET is_deleted = true WHERE id = {0};",
                    id);
                this.ExecuteQuery(query);
            }

            // Returns the id it was given whether or not a row changed; an id of 0 means no query
            // ran.
            return id;
        }

        public int ApproveRequest(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                // Approval sets status 1 and stamps last_update from the database clock. last_user
                // is not changed.
                query = string.Format(@"UPDATE mag_event_request SET approval = 'Approved',status=1,last_update=now() WHERE id = {0};",
                    id);
                this.ExecuteQuery(query);
            }

            return id;
        }
        public int RejectRequest(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                // Rejection mirrors approval with status -1.
                query = string.Format(@"UPDATE mag_event_request SET approval = 'Rejected',status=-1,last_update=now() WHERE id = {0};",
                    id);
                this.ExecuteQuery(query);
            }

            return id;
        }

        public List<EventRequest_Detail> GetEventDetails(int id)
        {
            try
            {
                List<EventRequest_Detail> IDRule = new List<EventRequest_Detail>();
                if(id > 0)
                {
                    // Reads the base table, not the view. An id that is not positive returns an
                    // empty list without querying.
                    string query = @"SELECT * FROM mag_event_request c WHERE id = " + id + " ";
                    IDRule = this.QueryContext<EventRequest_Detail>(query).ToList();
                }
                return IDRule;
                
            }
            catch (Exception ex)
            {
                // On any error the message is logged with the id and null is returned, so callers
                // must handle both an empty list and null.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SmartControlRuleRepository:GetRule", "id: " + id);
                return null;
            }
        }

        public List<Generic_DropdownList> GetEventRequestList(int company_id)
        {
            List<Generic_DropdownList> ActivityList = new List<Generic_DropdownList>();
            // Soft-deleted requests are left out. Each remaining row becomes a dropdown entry with
            // the id as value and the title as text.
            string query = string.Format(@"SELECT id,title FROM mag_event_request WHERE company_id = {0} and is_deleted = false;", company_id);
            List<EventRequest_Detail> Activities = this.QueryContext<EventRequest_Detail>(query).ToList();
            foreach (var activity in Activities)
            {
                ActivityList.Add(new Generic_DropdownList { value = activity.id, text = activity.title });
            }
            return ActivityList;
        }

        public List<Generic_DropdownList> GetEventRequestList_ByID(int id)
        {
            // Its one caller passes a company id: the company's requests, as GetEventRequestList lists them.
            return GetEventRequestList(id);
        }

        public void UpdateEventReq(int id, int event_id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                // Placeholder {1} is the event id and {0} the request id, matching the argument
                // order below. A request id of 0 skips the update.
                query = string.Format(@"UPDATE mag_event_request SET mag_event_id = {1} WHERE id = {0};",
                    id, event_id); ;
                this.ExecuteQuery(query);
            }

        }

        public void UpdateEventReqstatus(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                // Sets status 2, next to the 1 and -1 used by approval and rejection.
                query = string.Format(@"UPDATE mag_event_request SET status = 2 WHERE id = {0};",
                    id); ;
                this.ExecuteQuery(query);
            }

        }
    }

}
