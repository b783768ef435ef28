/*
 * Stores notification batches, which are messages with a category, content, an active window, a
 * sending time and a next push date in a chosen time zone. Reads go through
 * mag_notification_batch_view with paging tokens, and writes go to the mag_notification_batch
 * table. The upsert converts the set time fields from the batch's time zone to UTC before it calls
 * the base Insert or Update. GetAllValidNotificationBatch finds the batches due at the current UTC
 * minute, and UpdateNotificationBatch moves a batch's next push date. The time zone lookups fall
 * back to "UTC" when no code is found.
 */
using Npgsql;
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Web;

using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Helpers;
using Dapper;
using System.Linq.Dynamic;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    #region Repos

    /// <summary>
    /// Provides a repository for the description method of NotificationBatchRepository.
    /// </summary>
    /// 
    /// <example>
    /// <code>
    /// NotificationBatchRepository NotificationBatchRepository = new NotificationBatchRepository(Connstr, SELMELIN.POCOs.Constants.DbProviderName.POSTGRESQL, "id");
    /// </code>
    /// </example>


    public class NotificationBatchRepository : DapperRepository<NotificationBatch>
    {
        #region Constructor

        //See DapperRepository Init function for definition
        public NotificationBatchRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        /// <summary>
        /// Overload that reuses an existing DapperContext instead of opening from a connection
        /// string.
        /// </summary>
        public NotificationBatchRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        #endregion


        #region Queries

        ///<value>Property for default Select Query </value>
        public override string selectSql
        {
            get
            {
                // Reads from the view rather than the table, so its columns may differ from the
                // insert and update lists. The {where}, {orderby}, {page_offset} and {page_limit}
                // tokens must be replaced before the text is valid SQL.
                return
                    @"SELECT	* FROM mag_notification_batch_view {where} {orderby} {page_offset} {page_limit};";


            }
        }

        ///<value>Property for default Select Count</value>
        public override string countSql
        {
            get
            {
                return
                    @"SELECT count(id) FROM mag_notification_batch_view {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // id is left to the database, and RETURNING * sends back the whole stored row,
                // including the new id.
                return @"INSERT INTO mag_notification_batch(title,notification_category_id,content,start_on,end_on,sending_time,create_date,create_user,last_update,last_user,company_id,is_deleted,status,next_push_date,entity_type,entity_category_id,entity_id,timezone_id)
						VALUES (:title,:notification_category_id,:content,:start_on,:end_on,:sending_time,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:status,:next_push_date,:entity_type,:entity_category_id,:entity_id,:timezone_id)
                        RETURNING *;";
            }
        }
        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are not in the SET list. Unlike the
                // segment update, last_update takes the passed value rather than now().
                return @"UPDATE mag_notification_batch 
                            SET title=:title,
                                notification_category_id=:notification_category_id,
                                content=:content,
                                start_on=:start_on,
                                end_on=:end_on,
                                sending_time=:sending_time,
                                last_update=:last_update,
                                last_user=:last_user,
                                is_deleted=:is_deleted,
                                status=:status,
                                next_push_date=:next_push_date,
                                entity_type=:entity_type,
                                entity_category_id=:entity_category_id,
                                entity_id=:entity_id,
                                timezone_id=:timezone_id
                         WHERE id=:id
                            RETURNING *;";
            }
        }

        ///<value>Property for default Delete Query</value>
        public override string deleteSql
        {
            // Removes the row outright. DeleteNotificationBatch instead only sets is_deleted.
            get { return @"DELETE FROM mag_notification_batch WHERE id=:id;"; }
        }


        #endregion End Queries


        #region CUSTOM

        /// <summary>
        /// Upsert Database Operation for notification batch
        /// </summary>
        /// <param name="data">(SELMELIN.POCOs.Magazine.NotificationBatchDetail) notificationBatch</param>
        /// <returns>SELMELIN.POCOs.Magazine.NotificationBatchDetail</returns>
        /// <exception cref="System.Exception"></exception>
        public NotificationBatchDetail UpsertNotificationBatch(
        NotificationBatchDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            // Uses the login's time zone code unless the batch names a different timezone_id. In
            // that case the code is looked up, and an unknown id gives "UTC".
            var timeZoneCode = loginInfo.timezonecode;
            if (loginInfo.timezone_id != data.timezone_id)
            {
                timeZoneCode = GetTimezoneCode(data.timezone_id);
            }

            // Each time field that has a value is read as local time in that zone and replaced
            // with UTC, and null fields stay null. The conversion runs on both insert and update,
            // so an update must pass local times again, not the UTC values already stored.
            TimeZoneConverter timeZoneConverter = new TimeZoneConverter();
            if (data.start_on.HasValue)
            {
                data.start_on = timeZoneConverter.ConvertTimeToUtc(timeZoneCode, data.start_on);
            }
            if (data.end_on.HasValue)
            {
                data.end_on = timeZoneConverter.ConvertTimeToUtc(timeZoneCode, data.end_on);
            }
            if (data.sending_time.HasValue)
            {
                data.sending_time = timeZoneConverter.ConvertTimeToUtc(timeZoneCode, data.sending_time);
            }
            if (data.next_push_date.HasValue)
            {
                data.next_push_date = timeZoneConverter.ConvertTimeToUtc(timeZoneCode, data.next_push_date);
            }

            NotificationBatch res_nb = new NotificationBatch();
            // An id of 0 means a new batch. The insert stamps the company, the creator and both
            // timestamps, while the update stamps only last_update and last_user.
            if (data.id == 0)
            {

                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;

                res_nb = new NotificationBatch(data);
                res_nb = Insert(res_nb);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                res_nb = new NotificationBatch(data);

                res_nb = Update(res_nb);
            }

            // The returned detail holds the UTC values read back from the database, not the local
            // times the caller passed in.
            return new NotificationBatchDetail(res_nb);
        }

        /// <summary>
        /// Updates the next push date of a notification batch
        /// </summary>
        /// <param name="data">(SELMELIN.POCOs.Magazine.NotificationBatchDetail) notificationBatch</param>
        /// <returns>SELMELIN.POCOs.Magazine.NotificationBatchDetail</returns>
        /// <exception cref="System.Exception"></exception>
        public NotificationBatchDetail UpdateNotificationBatch(NotificationBatchDetail data)
        {
            // A null argument skips the update, and null is returned.
            string sql = string.Empty;
            if (data != null)
            {
                // next_push_date is spliced as a quoted ISO string (or NULL when unset)
                // and no time zone conversion is done, unlike the upsert.
                sql = string.Format("UPDATE mag_notification_batch SET next_push_date = {1} WHERE id = {0};", data.id,
                    data.next_push_date.HasValue ? "'" + data.next_push_date.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'" : "NULL");
                ExecuteQuery(sql);
            }
            return data;
        }

        /// <summary>
        /// Gets Notification Batch data based on notification Batch_id
        /// </summary>
        /// <param name="notificationBatch_id">(int) notificationBatch_id</param>
        /// <returns>SELMELIN.POCOs.Magazine.NotificationBatchDetail</returns>
        ///<exception cref="System.Exception"></exception>
        public NotificationBatchDetail GetNotificationBatchDetail(int notificationBatch_id, int companyID)
        {
            // Filters by company too, so an id belonging to another company yields null.
            // Soft-deleted batches are still returned.
            var sql = string.Format("SELECT * FROM mag_notification_batch WHERE id = {0} AND company_id = {1};", notificationBatch_id, companyID);
            return QueryContext<NotificationBatchDetail>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Delete Database Operation for notification batch
        /// </summary>
        /// <param name="notificationBatchId">(int) id</param>
        /// <returns>int</returns>
        /// <exception cref="System.Exception"></exception>
        public int DeleteNotificationBatch(int notificationBatchId)
        {
            string sql = string.Empty;
            // An id of 0 skips the update. The id is returned either way, and no check is made
            // that a row matched.
            if (notificationBatchId != 0)
            {
                // A soft delete. GetAllValidNotificationBatch excludes flagged rows.
                sql = string.Format("UPDATE mag_notification_batch SET is_deleted = true WHERE id = {0};", notificationBatchId);
                ExecuteQuery(sql);
            }
            return (notificationBatchId);
        }

        public List<NotificationBatchDetail> GetAllValidNotificationBatch()
        {
            // The date and time strings come from the application's clock in UTC, while start_on
            // and end_on are checked against the database now(). Times are compared to the minute,
            // so a batch with next_push_date 09:30 qualifies from 09:30 until midnight of that
            // day. A past date does not qualify.
            var sql = string.Format("SELECT * " +
                                    "FROM mag_notification_batch " +
                                    "WHERE status = {0} AND " +
                                            "next_push_date::date = '{1}' AND next_push_date::time <= '{2}' AND " +
                                            "start_on <= now() AND " +
                                            "end_on >= now() AND " +
                                            "is_deleted = false;", 20,
                                                                   DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                                                                   DateTime.UtcNow.ToString("HH:mm", CultureInfo.InvariantCulture));

            // Each matching row is mapped straight into NotificationBatchDetail, with times as
            // stored (UTC).
            return QueryContext<NotificationBatchDetail>(sql).ToList();
        }

        /// <summary>
        /// Maps a timezone_id to its code. A missing row or an empty code gives "UTC", and
        /// SingleOrDefault throws if more than one row matches.
        /// </summary>
        public string GetTimezoneCode(int timezone_id)
        {
            var query = string.Format("SELECT code FROM sys_timezones WHERE timezone_id = {0};", timezone_id);
            string timeZoneCode = QueryContext<string>(query).SingleOrDefault();
            if (string.IsNullOrEmpty(timeZoneCode))
            {
                return "UTC";
            }
            else
            {
                return timeZoneCode;
            }
        }

        /// <summary>
        /// Gets a person's time zone code through the person table. An unknown person, a person
        /// without a time zone, or an empty code gives "UTC".
        /// </summary>
        public string GetTimezoneCodeByPersonId(int person_id)
        {
            var query = string.Format("SELECT stz.code FROM sys_timezones stz INNER JOIN person p ON p.timezone_id = stz.timezone_id WHERE p.person_id = {0};", person_id);
            string timeZoneCode = QueryContext<string>(query).SingleOrDefault();
            if (string.IsNullOrEmpty(timeZoneCode))
            {
                return "UTC";
            }
            else
            {
                return timeZoneCode;
            }
        }
        #endregion
    }

    #endregion End Repo
}
