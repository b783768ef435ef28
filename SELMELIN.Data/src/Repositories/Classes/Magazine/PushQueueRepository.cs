/*
 * Stores one push_queue row per queued message, tied to a notification and a user device, and
 * reports delivery counts for a notification batch. The SQL properties drive the base
 * DapperRepository, while the count methods query the same table directly.
 */
using SELMELIN.POCOs.PushNotification;
using System.Linq;
using Dapper;

using BTInfra.Data.Dapper;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    /// <summary>
    /// The push messages queued for the devices of a notification's audience.
    /// </summary>
    public class PushQueueRepository : DapperRepository<PushQueue>
    {
        #region Constructor

        public PushQueueRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public PushQueueRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        #endregion

        #region Queries

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,notification_id,user_device_id,sent_date,message_json,data_json,status,is_sent,is_received,is_read,error_message,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM push_queue {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM push_queue {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(), while sent_date is taken from the
                // caller as given.
                return @"INSERT INTO push_queue(notification_id,user_device_id,sent_date,message_json,data_json,status,is_sent,is_received,is_read,error_message,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:notification_id,:user_device_id,:sent_date,:message_json,:data_json,:status,:is_sent,:is_received,:is_read,:error_message,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only delivery state is updated; notification_id, user_device_id and the message
                // and data JSON keep their inserted values.
                return @"UPDATE push_queue
                            SET sent_date=:sent_date,status=:status,is_sent=:is_sent,is_received=:is_received,is_read=:is_read,error_message=:error_message,
                                last_update=now(),last_user=:last_user,is_deleted=:is_deleted
                         WHERE id=:id
                         RETURNING *;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // This is a soft delete. The batch counts below skip these rows, so deleting a
                // queued message lowers the audience total.
                return @"UPDATE push_queue SET is_deleted=true,last_update=now(),last_user=:last_user WHERE id=:id;";
            }
        }

        #endregion

        #region Counts of one notification batch

        /// <summary>
        /// The messages queued for the batch, one per device of its audience.
        /// </summary>
        public long GetTotalAudience(int notificationBatchID)
        {
            // count() always yields one row, so First() does not throw on an empty batch; it
            // returns 0.
            return context.conn.Query<long>("SELECT count(id) FROM push_queue WHERE notification_id = @notificationBatchID AND is_deleted = false;", new { notificationBatchID }).First();
        }

        public long GetTotalReceived(int notificationBatchID)
        {
            // is_received and is_read are counted independently, so a row flagged read but not
            // received adds to the read total only.
            return context.conn.Query<long>("SELECT count(id) FROM push_queue WHERE notification_id = @notificationBatchID AND is_deleted = false AND is_received = true;", new { notificationBatchID }).First();
        }

        public long GetTotalRead(int notificationBatchID)
        {
            // Example: with 10 undeleted rows, 7 received and 4 read, the three methods return 10,
            // 7 and 4.
            return context.conn.Query<long>("SELECT count(id) FROM push_queue WHERE notification_id = @notificationBatchID AND is_deleted = false AND is_read = true;", new { notificationBatchID }).First();
        }

        #endregion
    }
}
