/*
 * Keeps the audience rows that say whom a background notification targets; each row pairs an
 * audience_type with an item_id under a background_notification_id. Writes go through the
 * DapperRepository base using the SQL in the overridden properties.
 * UpsertBackgroundNotificationTargetAudience inserts or updates depending on whether id is zero.
 * The two list readers differ: one reads a view limited to a company, and the other reads the
 * table for one notification across companies and drops incomplete rows. Deletion here removes the
 * row outright.
 */
using System;
using BTInfra.Data.Dapper;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Helpers;
using Dapper;
using Newtonsoft.Json.Linq;
using SELMELIN.POCOs.MobileApp;

namespace SELMELIN.Data.Repositories.Classes.MobileApp
{
	
	/// <summary>
	/// Repository class for <see cref="BackgroundNotificationTargetAudience"/> class.
	/// </summary>
	public class BackgroundNotificationTargetAudienceRepository : DapperRepository<BackgroundNotificationTargetAudience>
	{
		public BackgroundNotificationTargetAudienceRepository(string connstr, string providerName, string keyColumn)
			: base(connstr, providerName, keyColumn) { }
        public BackgroundNotificationTargetAudienceRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

		#region RawQueries
			
		public override string selectSql
		{
			get
			{
				// Unlike the other queries, this one names its columns and has no paging tokens,
				// so only filtering and ordering can be applied.
				return @"SELECT	id,background_notification_id,audience_type,item_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mobileapp_background_notification_target_audience {where} {orderby};";
			}
		}
		
		public override string countSql
		{
			get
			{
				return "SELECT count(id) FROM mobileapp_background_notification_target_audience {where};";
			}
		}
		
		public override string insertSql
		{
			get
			{
				return @"INSERT INTO mobileapp_background_notification_target_audience(background_notification_id,audience_type,item_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:background_notification_id,:audience_type,:item_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted)
                        RETURNING *;";
			}
		}
		
		public override string updateSql
		{
			get
			{
				// company_id and the creation stamps are not in the SET list, so they keep their
				// insert-time values.
				return @"UPDATE mobileapp_background_notification_target_audience 
                            SET background_notification_id=:background_notification_id,
                                audience_type=:audience_type,
                                item_id=:item_id,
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
                return "DELETE FROM mobileapp_background_notification_target_audience WHERE id=:id;";
			}
		}

        #endregion RawQueries

        public BackgroundNotificationTargetAudienceDetail UpsertBackgroundNotificationTargetAudience(BackgroundNotificationTargetAudienceDetail data, int personID, int companyID)
        {
            var detailentity = new BackgroundNotificationTargetAudience();
            // An id of 0 inserts with the caller's company and full audit stamps. Any other id
            // updates the row and refreshes only last_update and last_user. The returned detail is
            // built from the row that RETURNING * gives back.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detailentity = new BackgroundNotificationTargetAudience(data);
                detailentity = Insert(detailentity);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detailentity = new BackgroundNotificationTargetAudience(data);
                detailentity = this.Update(detailentity);
            }

            return new BackgroundNotificationTargetAudienceDetail(detailentity);
        }

        public List<BackgroundNotificationTargetAudienceDetail> GetBackgroundNotificationTargetAudienceList(int backgroundNotificationID, int companyID)
        {
            // Reads the _view rather than the table, limited to one company and one notification.
            // is_deleted = false also drops rows whose is_deleted is NULL.
            string Query = string.Format(@"SELECT * FROM mobileapp_background_notification_target_audience_view WHERE company_id = {0} AND background_notification_id = {1} AND is_deleted = false;", companyID, backgroundNotificationID);
            var resultSet = QueryContext<BackgroundNotificationTargetAudienceDetail>(Query);

            return resultSet.ToList();
        }

        public int DeleteBackgroundNotificationTargetAudience(int id)
        {
            string DeleteQuery = string.Empty;
            // This is a hard delete, unlike the is_deleted flag used for notifications. An id of 0
            // runs nothing, and the id is returned either way.
            if (id != 0)
            {
                DeleteQuery = string.Format("DELETE FROM mobileapp_background_notification_target_audience WHERE id = {0};", id);
                ExecuteQuery(DeleteQuery);
            }
            return id;
        }

        public List<BackgroundNotificationTargetAudienceDetail> GetValidTargetAudience(int backgroundNotificationId)
        {
            // There is no company filter here. Rows lacking audience_type or item_id are skipped,
            // so each returned row has both values set.
            string Query = string.Format("SELECT * FROM mobileapp_background_notification_target_audience WHERE background_notification_id = {0} AND is_deleted = false AND audience_type IS NOT NULL AND item_id IS NOT NULL", backgroundNotificationId);
            var resultSet = QueryContext<BackgroundNotificationTargetAudienceDetail>(Query);

            return resultSet.ToList();
        }
    }
}
