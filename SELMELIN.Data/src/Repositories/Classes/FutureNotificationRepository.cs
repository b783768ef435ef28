/*
 * Stores notifications scheduled for later delivery in company_user_future_notification, with one
 * row per delivery channel in future_notification_send_types. A caller inserts the notification
 * through the base insertSql. It then passes the returned record_id to InsertNotificationSendType
 * to attach its send types. Readers fetch pending rows with
 * GetUnsentFutureNotificationsWithTypeAndEvents. Once a channel is delivered, its record_type_id
 * goes to MarkFutureNotificationAsSent.
 */
namespace SELMELIN.Data.Repositories.Classes
{
    using BTInfra.Data.Dapper;
    using POCOs.Notifications;
    using System.Collections.Generic;
    using System.Linq;

    public class FutureNotificationRepository : DapperRepository<FutureNotification>
    {
        public FutureNotificationRepository(string connstr, string providerName, string keyColumn)
        : base(connstr, providerName, keyColumn) { }

        public FutureNotificationRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The inner join yields one row per send type, so a notification with two send
                // types comes back twice and one with none is left out. record_type_id, send_type
                // and has_sent describe the send-type row, not the notification.
                return @"SELECT fn.record_id,
                                fn.entity_type,
                                fn.event_type,
                                fn.target_id,
                                fn.entity_id,
                                fn.entity_title,
                                fn.entity_description,
                                fn.event_datetime,
                                fn.issuer_id,
                                fn.create_date,
                                fn.last_date,
                                fn.company_id,
                                nt.record_id AS record_type_id,
                                nt.send_type,
                                nt.has_sent
						FROM company_user_future_notification fn
                        JOIN future_notification_send_types nt ON nt.notification_id = fn.record_id
                        {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                // Counts notification rows only, without the join, so the number can differ from
                // the row count selectSql returns for the same filter.
                return @" SELECT count(record_id) FROM company_user_future_notification {where}";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_date come from now() rather than from the object. RETURNING
                // hands back the generated record_id together with the stored values.
                return @"   INSERT INTO company_user_future_notification( entity_type, event_type, target_id, entity_id, entity_title, entity_description, event_datetime, issuer_id, create_date, last_date, company_id )
							VALUES ( :entity_type, :event_type, :target_id, :entity_id, :entity_title, :entity_description, :event_datetime, :issuer_id, now(), now(), :company_id )
                            RETURNING record_id, entity_type, event_type, target_id, entity_id, entity_title, entity_description, event_datetime, issuer_id, create_date, last_date, company_id";
            }
        }

        public override string updateSql
        {
            get
            {
                // company_id is not in the SET list, so it keeps its inserted value, and last_date
                // is refreshed with now() whatever the object holds.
                return @"UPDATE company_user_future_notification
							SET	entity_type=:entity_type,
                                event_type=:event_type,
                                target_id=:target_id,
                                entity_id=:entity_id,
                                entity_title=:entity_title,
                                entity_description=:entity_description,
                                event_datetime=:event_datetime,
                                issuer_id=:issuer_id,
                                create_date=:create_date,
                                last_date=now()
							WHERE record_id=:record_id;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"
                    DELETE FROM company_user_future_notification WHERE record_id=:record_id;
                ";
            }

        }

        public List<FutureNotification> GetUnsentFutureNotificationsWithTypeAndEvents(int entity_type, string EventsCommaSep)
        {
            // WherePart holds only the condition text, without the WHERE keyword, and is handed to
            // the base GetData together with the selectSql join.
            string WherePart = string.Empty;

            // A null, empty or blank event list drops the event filter, so every event type for
            // the given entity_type is returned.
            if (string.IsNullOrWhiteSpace(EventsCommaSep))
            {
                WherePart = string.Format("has_sent = false AND entity_type = {0} ",entity_type);
            }
            else
            {
                int parsedEvent;
                // Splits on commas, trims each entry and keeps only entries that parse as int. For
                // example, " 3, x,5 " becomes "3,5" and the filter ends with event_type IN (3,5).
                // If no entry parses, the text becomes IN ().
                string safeEvents = string.Join(",", EventsCommaSep.Split(',')
                    .Select(e => e.Trim())
                    .Where(e => int.TryParse(e, out parsedEvent)));
                WherePart = string.Format("has_sent = false AND entity_type = {0} AND event_type IN ({1})",entity_type,safeEvents);
            }
          
            return GetData(WherePart).ToList();
        }

        /// <summary>
        /// Runs one INSERT per element of notif_SendTypes, each as its own ExecuteQuery call, so an
        /// empty array inserts nothing and a null array throws at the foreach. Every row starts
        /// with has_sent false and an empty extras value, and personID fills both create_user and
        /// last_user.
        /// </summary>
        public void InsertNotificationSendType(int notification_id, int[] notif_SendTypes, int personID)
        {
            string query = string.Empty;

            foreach (var sendType in notif_SendTypes)
            {
                query = string.Format(@"INSERT INTO future_notification_send_types(notification_id,send_type,has_sent,extras,create_date,create_user,last_update,last_user)
                                           VALUES ({0},{1},false,'',now(),{2},now(),{2});",notification_id,sendType,personID);
                ExecuteQuery(query);
            }
        }

        public void MarkFutureNotificationAsSent(int record_id)
        {
            // record_id here is the send-type row's id, exposed as record_type_id by selectSql, so
            // only that one channel of the notification is marked sent.
            string query = string.Format(@"UPDATE future_notification_send_types SET has_sent = true WHERE record_id = {0};",record_id);
             QueryContext(query);
        }
    }
}
