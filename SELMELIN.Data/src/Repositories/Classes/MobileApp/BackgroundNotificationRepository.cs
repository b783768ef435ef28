/*
 * Stores and reads mobile-app background notifications in the mobileapp_background_notification
 * table through the DapperRepository base, which is given the SQL text from the overridden
 * properties. UpsertBackgroundNotification converts start_on from the user's time zone to UTC,
 * stamps the audit fields, and inserts or updates depending on whether id is zero. It returns the
 * row the database hands back. Deletion here only sets is_deleted. The readers differ in scope:
 * the single lookup is limited to one company, while GetAllValidBackgroundNotification reads
 * active rows for every company.
 */
using System;
using BTInfra.Data.Dapper;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Helpers;
using Dapper;
using Newtonsoft.Json.Linq;
using SELMELIN.POCOs.MobileApp;

namespace SELMELIN.Data.Repositories.Classes.MobileApp
{
	
	/// <summary>
	/// Repository class for <see cref="BackgroundNotification"/> class.
	/// </summary>
	public class BackgroundNotificationRepository : DapperRepository<BackgroundNotification>
	{
		public BackgroundNotificationRepository(string connstr, string providerName, string keyColumn)
			: base(connstr, providerName, keyColumn) { }
        public BackgroundNotificationRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

		#region RawQueries
			
		public override string selectSql
		{
			get
			{
				// Adds total_count to each notification, which is the number of its queue rows
				// whose is_read is true. The text keeps {where}, {orderby} and paging tokens that
				// are replaced before it runs.
				return @"SELECT *, (SELECT COUNT(mbnq.*) FROM mobileapp_background_notification_queue mbnq WHERE mbnq.is_read = true AND mbnq.background_notification_id = mobileapp_background_notification.id) AS total_count FROM mobileapp_background_notification {where} {orderby} {page_offset} {page_limit};";
			}
		}
		
		public override string countSql
		{
			get
			{
				return "SELECT count(id) FROM mobileapp_background_notification {where};";
			}
		}
		
		public override string insertSql
		{
			get
			{
				// RETURNING * hands back the stored row with its new id, and the upsert turns that
				// row into its result.
				return @"INSERT INTO mobileapp_background_notification(title,content,entity_type,entity_category_id,entity_id,start_on,status,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:content,:entity_type,:entity_category_id,:entity_id,:start_on,:status,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted)
                        RETURNING *;";
			}
		}
		
		public override string updateSql
		{
			get
			{
				// company_id, create_date and create_user are not in the SET list, so an update
				// keeps the owner and creation stamps written at insert.
				return @"UPDATE mobileapp_background_notification 
                            SET title=:title,
                                content=:content,
                                entity_type=:entity_type,
                                entity_category_id=:entity_category_id,
                                entity_id=:entity_id,
                                start_on=:start_on,
                                status=:status,
                                last_update=:last_update,
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING *;";
			}
		}
		
		public override string deleteSql
		{
			get
			{
                return "DELETE FROM mobileapp_background_notification WHERE id=:id;";
			}
		}

        #endregion RawQueries

        public BackgroundNotificationDetail UpsertBackgroundNotification(BackgroundNotificationDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            // This runs before both branches, so start_on is stored as UTC whether the row is new
            // or edited. A null start_on is left as it is.
            if (data.start_on.HasValue)
            {
                data.start_on = new SELMELIN.POCOs.Helpers.TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.start_on);
            }
            var detailentity = new BackgroundNotification();
            // An id of 0 marks a new record, which gets the caller's company and both creation and
            // update stamps. Any other id is updated in place, with only last_update and last_user
            // refreshed.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detailentity = new BackgroundNotification(data);
                detailentity = Insert(detailentity);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detailentity = new BackgroundNotification(data);
                detailentity = this.Update(detailentity);
            }

            return new BackgroundNotificationDetail(detailentity);
        }

        public BackgroundNotificationDetail GetBackgroundNotificationDetail(int backgroundNotification_id, int companyID)
        {
            // The lookup is scoped to the company, so an id from another company gives null
            // through FirstOrDefault. Soft-deleted rows are still returned.
            string Query = string.Format("SELECT * FROM mobileapp_background_notification WHERE id = {0} AND company_id = {1};", backgroundNotification_id, companyID);
            return QueryContext<BackgroundNotificationDetail>(Query).FirstOrDefault();
        }

        public int DeleteBackgroundNotification(int backgroundNotification_id)
        {
            string DeleteQuery = string.Empty;
            // This is a soft delete: the row stays and only is_deleted becomes true. An id of 0
            // skips the query, and the id is returned as given whether or not a row matched.
            if (backgroundNotification_id != 0)
            {
                DeleteQuery = string.Format("UPDATE mobileapp_background_notification SET is_deleted = true WHERE id = {0};", backgroundNotification_id);
                ExecuteQuery(DeleteQuery);
            }
            return backgroundNotification_id;
        }

        public List<BackgroundNotificationDetail> GetAllValidBackgroundNotification()
        {
            // Filters on status and the soft-delete flag: it spans every company and skips
            // soft-deleted rows even if they are still marked Active.
            string Query = string.Format(@"SELECT * FROM mobileapp_background_notification WHERE status = {0} AND is_deleted IS NOT TRUE;", (int)BackgroundNotificationStatus.Active);
            var resultSet = QueryContext<BackgroundNotificationDetail>(Query);

            return resultSet.ToList();
        }
    }
}
