/*
 * Manages the per-person queue of background notifications and reads sent entries from the
 * separate push_queue table, shaping both into NotificationDTO lists for a mobile client. Upsert,
 * lookup and mark-as-read work on mobileapp_background_notification_queue rows through the
 * DapperRepository base. GetNotificationDetails and Getpushqueue each take an optional create_date
 * cut-off, order rows newest first by id, and fill in relative_time and a code naming the source.
 * Getpushqueue also strips punctuation and fixed words from each message and collapses consecutive
 * entries for the same notification.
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
using System.Text.RegularExpressions;

namespace SELMELIN.Data.Repositories.Classes.MobileApp
{
	
	/// <summary>
	/// Repository class for <see cref="MobileappBackgroundNotificationQueue"/> class.
	/// </summary>
	public class MobileappBackgroundNotificationQueueRepository : DapperRepository<MobileappBackgroundNotificationQueue>
	{
		public MobileappBackgroundNotificationQueueRepository(string connstr, string providerName, string keyColumn)
			: base(connstr, providerName, keyColumn) { }
        public MobileappBackgroundNotificationQueueRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

		#region RawQueries
			
		public override string selectSql
		{
			get
			{
				// The text carries {where}, {orderby} and paging tokens that are replaced before
				// execution.
				return @"SELECT	* FROM mobileapp_background_notification_queue {where} {orderby} {page_offset} {page_limit};";
			}
		}
		
		public override string countSql
		{
			get
			{
				return "SELECT count(id) FROM mobileapp_background_notification_queue {where};";
			}
		}
		
		public override string insertSql
		{
			get
			{
				return @"INSERT INTO mobileapp_background_notification_queue(person_id,message,data,status,is_read,background_notification_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:person_id,:message,:data,:status,:is_read,:background_notification_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted)
                        RETURNING *;";
			}
		}
		
		public override string updateSql
		{
			get
			{
				return @"UPDATE mobileapp_background_notification_queue 
                            SET person_id=:person_id,
                                message=:message,
                                data=:data,
                                status=:status,
                                is_read=:is_read,
                                background_notification_id=:background_notification_id,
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
                return "DELETE FROM mobileapp_background_notification_queue WHERE id=:id;";
			}
		}

        #endregion RawQueries

        public MobileappBackgroundNotificationQueueDetail UpsertMobileappBackgroundNotificationQueue(MobileappBackgroundNotificationQueueDetail data, int personID, int companyID)
        {
            var detailentity = new MobileappBackgroundNotificationQueue();
            // An id of 0 inserts with the caller's company and full audit stamps. Otherwise the
            // row is updated and only last_update and last_user change, since the update SQL does
            // not set company_id or the create_* columns.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detailentity = new MobileappBackgroundNotificationQueue(data);
                detailentity = Insert(detailentity);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detailentity = new MobileappBackgroundNotificationQueue(data);
                detailentity = this.Update(detailentity);
            }
            
            return new MobileappBackgroundNotificationQueueDetail(detailentity);
        }

        public MobileappBackgroundNotificationQueueDetail GetBackgroundNotificationDetail(int backgroundNotification_id, int companyID)
        {
            // The id matched here is the queue row's own id, together with the company. Null comes
            // back when nothing matches.
            string Query = string.Format("SELECT * FROM mobileapp_background_notification_queue WHERE id = {0} AND company_id = {1};", backgroundNotification_id, companyID);
            return QueryContext<MobileappBackgroundNotificationQueueDetail>(Query).FirstOrDefault();
        }

        public bool UpdateMobileappBackgroundNotificationQueueDetail(int backgroundNotification_id)
        {
            string DeleteQuery = string.Empty;
            // Marks one queue row as read. It returns true for any nonzero id, even if no row has
            // that id; 0 runs nothing and returns false.
            if (backgroundNotification_id != 0)
            {
                DeleteQuery = string.Format("UPDATE mobileapp_background_notification_queue SET is_read = true WHERE id = {0};", backgroundNotification_id);
                ExecuteQuery(DeleteQuery);
                return true;
            }
            return false;
        }

        public bool UpdatePushQueue(int id)
        {
            string DeleteQuery = string.Empty;
            if (id != 0)
            {
                // Starts from one push_queue row and marks as read every status-20 row that shares
                // its notification_id. For example, if row 15 has notification_id 4, all status-20
                // rows for notification 4 become read, whatever their device. If row 15 does not
                // exist, the subquery yields NULL and nothing matches.
                DeleteQuery = string.Format("UPDATE push_queue SET is_read = true WHERE id in (select id from push_queue where notification_id = (select notification_id from push_queue where id = {0}) and status = 20);", id);
                ExecuteQuery(DeleteQuery);
                return true;
            }
            return false;
        }


        public List<NotificationDTO> GetNotificationDetails(int user_id, int company_id, InputNotificationDTO date)
        {
            List<NotificationDTO>  notificationDetail = null;
                // Only a non-empty create_date narrows the result, to rows strictly later than it.
                // A null or empty value returns the person's whole queue. Single quotes in the
                // value are doubled so the quoted literal stays intact.
                if (date.create_date != "" && date.create_date !=  null)
                {
                    string Query = string.Format("SELECT * FROM mobileapp_background_notification_queue WHERE person_id = {0} and company_id = {1} and create_date > '{2}' ORDER BY id desc ;", user_id, company_id, date.create_date.Replace("'", "''"));
                    notificationDetail = QueryContext<NotificationDTO>(Query).ToList();
                }
                else
                {
                  string Query = string.Format("SELECT * FROM mobileapp_background_notification_queue WHERE person_id = {0} and company_id = {1} ORDER BY id desc ;", user_id, company_id);
                   notificationDetail = QueryContext<NotificationDTO>(Query).ToList();
                }

            // Each row gets relative_time from its create_date and the code
            // BackgroundNotification, which tells it apart from PushQueue entries.
            foreach (NotificationDTO NotificationDTOs in notificationDetail) {
                    
                NotificationDTOs.relative_time = (new SELMELIN.POCOs.Helpers.RelativeTimeGenerator()).GetRelativeTime(System.Convert.ToDateTime(NotificationDTOs.create_date));
               NotificationDTOs.code = "BackgroundNotification";

            }

            return notificationDetail;
        }

        public List<NotificationDTO> Getpushqueue(int user_id, int company_id, InputNotificationDTO date)
        {
            List<NotificationDTO> notificationDetail = null;
            var newNotificationList = new List<NotificationDTO>();

            if (date.create_date != "" && date.create_date !=  null)
            { 
                // Joins to user_device to find the person and keeps only status-20 rows already
                // sent. The cut-off here is inclusive (>=), while GetNotificationDetails uses >.
                // Columns are aliased to NotificationDTO names, with sent_date as create_date and
                // notification_id as background_notification_id.
                string Query = string.Format(@"Select pq.id,pq.message_json as message ,pq.is_read,pq.data_json as data ,ud.person_id ,pq.sent_date as create_date ,pq.notification_id as background_notification_id from push_queue pq inner join user_device ud ON ud.id = pq.user_device_id where pq.status = 20 and pq.is_sent=true and pq.sent_date >= '{0}' and ud.person_id = {1} ORDER BY pq.id desc;", date.create_date.Replace("'", "''"), user_id, company_id); 
                notificationDetail = QueryContext<NotificationDTO>(Query).ToList();
            }
            else
            {
              string Query = string.Format(@"Select pq.id,pq.message_json as message ,pq.is_read,pq.data_json as data ,ud.person_id ,pq.sent_date as create_date ,pq.notification_id as background_notification_id from push_queue pq inner join user_device ud ON ud.id = pq.user_device_id where pq.status = 20 and pq.is_sent=true and ud.person_id = {0}  ORDER BY pq.id desc ;", user_id, company_id);
               notificationDetail = QueryContext<NotificationDTO>(Query).ToList();
            }

            foreach (NotificationDTO notificationDetails in notificationDetail)
            {
                // Removes every character that is not a letter, digit, slash or whitespace, so "a:
                // b!" becomes "a b". It then deletes each occurrence of the literal text
                // titlebody, and the next line deletes soundbingbongaiff.
                string strippedMessage = System.Text.RegularExpressions.Regex.Replace(notificationDetails.message, "[^A-Za-z0-9/\\s/g]", "").Replace("titlebody", "");
                notificationDetails.message = strippedMessage.Replace("soundbingbongaiff", "");
                notificationDetails.relative_time = (new SELMELIN.POCOs.Helpers.RelativeTimeGenerator()).GetRelativeTime(System.Convert.ToDateTime(notificationDetails.create_date));
                notificationDetails.code = "PushQueue";
            }

            // Keeps only the first row of each run of consecutive rows with the same
            // background_notification_id. Rows arrive in id order, not grouped, so ids 7,7,3,7
            // give three entries (7,3,7). Because bid starts at 0, leading rows whose
            // background_notification_id is 0 are dropped.
            int bid = 0;

            foreach (NotificationDTO notificationDetails in notificationDetail)
            {
                if (bid != notificationDetails.background_notification_id)
                {
                    // Copies each kept row into a new DTO, so the returned list holds fresh
                    // objects rather than the queried rows.
                    NotificationDTO newNotificationDetails = new NotificationDTO();
                    newNotificationDetails.id = notificationDetails.id;
                    newNotificationDetails.person_id = notificationDetails.person_id;
                    newNotificationDetails.message = notificationDetails.message;
                    newNotificationDetails.data = notificationDetails.data;
                    newNotificationDetails.is_read = notificationDetails.is_read;
                    newNotificationDetails.background_notification_id = notificationDetails.background_notification_id;
                    newNotificationDetails.create_date = notificationDetails.create_date;
                    newNotificationDetails.relative_time = notificationDetails.relative_time;
                    newNotificationDetails.code =  notificationDetails.code ;
                    newNotificationList.Add(newNotificationDetails);

                }
                bid = notificationDetails.background_notification_id;
            }
            return newNotificationList;
        }
    }
}
