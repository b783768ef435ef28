/*
 * Stores and reads target-audience rows for notifications in `mag_notification_target_audience`.
 * It supplies SQL templates for the inherited repository operations and adds a few hand-written
 * queries. `UpsertNotificationTargetAudience` decides between insert and update by id, stamps the
 * audit fields, and converts between the detail type and the stored type. The list readers query
 * either a view or the base table.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class NotificationTargetAudienceRepository : DapperRepository<NotificationTargetAudience>
    {
        public NotificationTargetAudienceRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public NotificationTargetAudienceRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The `{where}` and `{orderby}` tokens are left in the text to be replaced with a
                // filter and ordering before the query runs.
                return @"SELECT	id,notification_id,audience_type,item_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_notification_target_audience {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mag_notification_target_audience {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // `id` is not in the column list, so the database assigns it; `RETURNING *` hands
                // back the stored row with that new id.
                return @"INSERT INTO mag_notification_target_audience(notification_id,audience_type,item_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:notification_id,:audience_type,:item_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Leaves `create_date`, `create_user` and `company_id` untouched, so they keep the
                // values written at insert.
                return @"UPDATE mag_notification_target_audience 
                            SET notification_id=:notification_id,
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
                return @"DELETE FROM mag_notification_target_audience WHERE id=:id;";
            }
        }

        /// <summary>
        /// An `id` of 0 means a new row: company, creator and last-editor stamps are set on the
        /// caller's object, which is mutated in place. Any other `id` updates only the last-editor
        /// stamps. The result is rebuilt from the row the database returned.
        /// </summary>
        public NotificationTargetAudienceDetail UpsertNotificationTargetAudience(NotificationTargetAudienceDetail data, int personID, int companyID)
        {
            NotificationTargetAudience nta = new NotificationTargetAudience();

            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;

                nta = new NotificationTargetAudience(data);
                nta = Insert(nta);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                nta = new NotificationTargetAudience(data);
                nta = Update(nta);
            }

            return new NotificationTargetAudienceDetail(nta);
        }

        public List<NotificationTargetAudienceDetail> GetNotificationTargetAudienceList(int notificationBatchID, int companyID)
        {
            // `notificationBatchID` is matched against `notification_id`; soft-deleted rows
            // (`is_deleted` true) are excluded.
            string sql = string.Format(@"SELECT * FROM mag_notification_target_audience_view WHERE company_id = {0} AND notification_id = {1} AND is_deleted = false;", companyID, notificationBatchID);

            return QueryContext<NotificationTargetAudienceDetail>(sql).ToList();
        }

        public List<NotificationTargetAudienceDetail> GetNotificationforAllUser()
        {
            // Has no filter at all, so every row in the view is returned, soft-deleted ones
            // included.
            string sql = string.Format(@"SELECT * FROM mag_notification_target_audience_view");

            return QueryContext<NotificationTargetAudienceDetail>(sql).ToList();
        }

        /// <summary>
        /// This is a hard delete, not the `is_deleted` flag. An `id` of 0 runs nothing. The same
        /// `id` is returned whether or not a row existed.
        /// </summary>
        public int DeleteNotificationTargetAudience(int id)
        {
            string sql = string.Empty;

            if (id != 0)
            {
                sql = string.Format(@"DELETE FROM mag_notification_target_audience WHERE id = {0};", id);

                ExecuteQuery(sql);
            }

            return id;
        }

        public List<NotificationTargetAudienceDetail> GetValidTargetAudience(int notificationBatchId)
        {
            // Reads the base table rather than the view, filtered by notification only. Rows that
            // are soft-deleted or lack `audience_type` or `item_id` are skipped.
            var sql = string.Format(@"SELECT * FROM mag_notification_target_audience WHERE notification_id = {0} AND is_deleted = false AND audience_type IS NOT NULL AND item_id IS NOT NULL", notificationBatchId);

            return QueryContext<NotificationTargetAudienceDetail>(sql).ToList();
        }
    }
}
