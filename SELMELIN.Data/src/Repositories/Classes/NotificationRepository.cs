/*
 * Reads and updates the rows of company_user_notification: a first page and later pages ordered by
 * notification_id descending, rows above a sync id, unread and unseen counts, and updates to the
 * read, seen and email-sent flags. The widget's sync id is the highest notification_id it holds;
 * CheckForNewNotifications looks above it, while MarkAllNotificationAsRead and
 * MarkNotificationsAsSeen stop at it. Closing by task or by action picks its types from two arrays
 * built once from the NotificationType enum. The aggregated unseen query and the close updates are
 * not limited to one company.
 */
namespace SELMELIN.Data.Repositories.Classes
{
    using BTInfra.Data.Dapper;
    using Dapper;
    using POCOs;
    using POCOs.Notifications;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Notifications shown to one target user (company_user_notification, files database). The
    /// widget lists them newest first, a page at a time; notification_id is also the sync id the
    /// widget keeps, so a higher id is a newer notification.
    /// </summary>
    public class NotificationRepository : DapperRepository<Notification>
    {
        /// <summary>
        /// Page size for GetMoreNotifications: with CurrentNumOfNotifs = 20 it skips the 20 newest
        /// and returns the next ten, ids in descending order.
        /// </summary>
        private const int PageSize = 10;

        // Notifications whose related object is a task action rather than a task.
        private static readonly int[] ActionTypes =
        {
            (int)Enums.NotificationType.MyTasks_TaskActionPublished,
            (int)Enums.NotificationType.MyTasks_TaskActionCompleted,
            (int)Enums.NotificationType.MyTasks_TaskActionRePublished
        };

        // The other MyTasks notifications are about a task.
        private static readonly int[] TaskTypes = Enum.GetValues(typeof(Enums.NotificationType)).Cast<Enums.NotificationType>()
            .Where(t => t.ToString().StartsWith("MyTasks_")).Select(t => (int)t).Except(ActionTypes).ToArray();

        public NotificationRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public NotificationRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        /// <summary>
        /// Names each column instead of using *, matching the insert's RETURNING list, so both give
        /// a Notification the same fields.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT notification_id, type, title, content, issuer_id, target_id, related_object_id, create_date, read_by_target, read_on, company_id, seen_by_target, seen_on, is_email_sent
                        FROM company_user_notification {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(notification_id) FROM company_user_notification {where};";
            }
        }

        /// <summary>
        /// create_date comes from now() and the read, seen and email flags start false whatever the
        /// object holds; read_on and seen_on are not inserted.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO company_user_notification(type, title, content, issuer_id, target_id, related_object_id, create_date, read_by_target, company_id, seen_by_target, is_email_sent)
                        VALUES (:type, :title, :content, :issuer_id, :target_id, :related_object_id, now(), false, :company_id, false, false)
                        RETURNING notification_id, type, title, content, issuer_id, target_id, related_object_id, create_date, read_by_target, read_on, company_id, seen_by_target, seen_on, is_email_sent;";
            }
        }

        /// <summary>
        /// Counts every matching row with no date or read-state limit, so notifications of that
        /// type sent on earlier days count too.
        /// </summary>
        public int NumOfSentWarningNotifications(int related_object_id, int company_id, int type, int target_id)
        {
            return context.conn.ExecuteScalar<int>(@"SELECT count(notification_id) FROM company_user_notification
                        WHERE related_object_id = @related_object_id AND company_id = @company_id AND type = @type AND target_id = @target_id;",
                new { related_object_id, company_id, type, target_id });
        }

        /// <summary>
        /// The first page of the target's notifications, newest first.
        /// </summary>
        public List<NotificationDTO> GetNotificationsByTargetID(int personID, int companyID)
        {
            // Offset 0 gives the ten newest.
            return GetMoreNotifications(personID, companyID, 0);
        }

        /// <summary>
        /// The page that follows the CurrentNumOfNotifs notifications the widget already shows.
        /// </summary>
        public List<NotificationDTO> GetMoreNotifications(int personID, int companyID, int CurrentNumOfNotifs)
        {
            // Offsets count rows at query time: if a notification arrives between two calls, every
            // row moves down one place, and the next page starts with the row that ended the last
            // one.
            return context.conn.Query<NotificationDTO>(@"SELECT * FROM company_user_notification
                        WHERE target_id = @personID AND company_id = @companyID
                        ORDER BY notification_id DESC OFFSET @CurrentNumOfNotifs LIMIT @PageSize;",
                new { personID, companyID, CurrentNumOfNotifs, PageSize }).ToList();
        }

        /// <summary>
        /// Notifications that arrived after the one the widget last synced (latestSyncID), newest
        /// first.
        /// </summary>
        public List<NotificationDTO> CheckForNewNotifications(int personID, int companyID, int latestSyncID)
        {
            // Unbounded, unlike the paged lists; a latestSyncID of 0 returns all of the target's
            // notifications in the company.
            return context.conn.Query<NotificationDTO>(@"SELECT * FROM company_user_notification
                        WHERE target_id = @personID AND company_id = @companyID AND notification_id > @latestSyncID
                        ORDER BY notification_id DESC;",
                new { personID, companyID, latestSyncID }).ToList();
        }

        /// <summary>
        /// Unseen notifications of the given types (comma separated type numbers), grouped by
        /// target user.
        /// </summary>
        public Dictionary<int, List<NotificationDTO>> GetAggregatedUnseenNotifications(string approvedNotificationTypes)
        {
            // Each comma-separated piece is trimmed and converted, so "3, 7" gives {3, 7}; an
            // empty string yields one empty piece, which Convert.ToInt32 rejects with a
            // FormatException.
            int[] types = approvedNotificationTypes.Split(',').Select(t => Convert.ToInt32(t.Trim())).ToArray();
            // No company or target filter, so the result covers every company. GroupBy keeps the
            // source order inside each group, so each target's list stays newest first; the keys
            // are target ids.
            return context.conn.Query<NotificationDTO>(@"SELECT * FROM company_user_notification
                        WHERE seen_by_target = false AND type = ANY(@types)
                        ORDER BY target_id, notification_id DESC;",
                new { types })
                .GroupBy(n => n.target_id)
                .ToDictionary(g => g.Key, g => g.ToList());
        }

        public void CloseNotificationsByTaskID(int taskID)
        {
            // TaskTypes holds every MyTasks_ type other than the three action types.
            CloseNotifications(taskID, TaskTypes);
        }

        public void CloseNotificationsByActionID(int actionID)
        {
            CloseNotifications(actionID, ActionTypes);
        }

        // Marks the open notifications about the object as read and seen.
        private void CloseNotifications(int related_object_id, int[] types)
        {
            // Filters on related_object_id and types but not company. coalesce keeps the first
            // read and seen times of rows already marked, and rows already both read and seen are
            // skipped entirely.
            context.conn.Execute(@"UPDATE company_user_notification
                        SET read_by_target = true, read_on = coalesce(read_on, now()), seen_by_target = true, seen_on = coalesce(seen_on, now())
                        WHERE related_object_id = @related_object_id AND type = ANY(@types) AND (read_by_target = false OR seen_by_target = false);",
                new { related_object_id, types });
        }

        public NotificationWidgetUnreadUnseenCounts GetUnreadUnseenCount(int personID, int companyID)
        {
            // An aggregate without GROUP BY always yields one row, so First does not throw; a
            // person with no notifications gets zeros. The ::int casts turn PostgreSQL's bigint
            // counts into int.
            return context.conn.Query<NotificationWidgetUnreadUnseenCounts>(@"SELECT
                            count(CASE WHEN read_by_target = false THEN 1 END)::int AS total_unread,
                            count(CASE WHEN seen_by_target = false THEN 1 END)::int AS total_unseen
                        FROM company_user_notification WHERE target_id = @personID AND company_id = @companyID;",
                new { personID, companyID }).First();
        }

        public bool HasTodayNotificationsInserted(int related_object_id, int company_id, int notif_type)
        {
            // Today is the database's current_date, compared with create_date cast to a date.
            return context.conn.ExecuteScalar<bool>(@"SELECT EXISTS (SELECT 1 FROM company_user_notification
                        WHERE related_object_id = @related_object_id AND company_id = @company_id AND type = @notif_type AND create_date::date = current_date);",
                new { related_object_id, company_id, notif_type });
        }

        public bool HasTodayFutureNotificationsInserted(int related_object_id, int company_id, int notif_type)
        {
            // Same check against company_user_future_notification, where the object and type sit
            // in entity_id and event_type.
            return context.conn.ExecuteScalar<bool>(@"SELECT EXISTS (SELECT 1 FROM company_user_future_notification
                        WHERE entity_id = @related_object_id AND company_id = @company_id AND event_type = @notif_type AND create_date::date = current_date);",
                new { related_object_id, company_id, notif_type });
        }

        public bool MarkNotificationAsRead(int notification_id, int companyID)
        {
            // Returns false when no row has that id in that company. read_on is reset to now()
            // even if the row was already read.
            return context.conn.Execute(@"UPDATE company_user_notification SET read_by_target = true, read_on = now()
                        WHERE notification_id = @notification_id AND company_id = @companyID;",
                new { notification_id, companyID }) > 0;
        }

        public bool MarkNotificationAsUnread(int notification_id)
        {
            // Not limited by company; read_on is cleared so a later read sets a fresh time.
            return context.conn.Execute(@"UPDATE company_user_notification SET read_by_target = false, read_on = null
                        WHERE notification_id = @notification_id;",
                new { notification_id }) > 0;
        }

        /// <summary>
        /// Marks as read the target's notifications up to the last one the widget synced.
        /// </summary>
        public void MarkAllNotificationAsRead(int person_id, int company_id, int lastSyncID)
        {
            // With lastSyncID = 120, rows up to 120 are marked and a row 121 that arrived after
            // the sync stays unread; already-read rows are skipped, so their read_on stays.
            context.conn.Execute(@"UPDATE company_user_notification SET read_by_target = true, read_on = now()
                        WHERE target_id = @person_id AND company_id = @company_id AND notification_id <= @lastSyncID AND read_by_target = false;",
                new { person_id, company_id, lastSyncID });
        }

        public void MarkNotificationsAsSeen(int person_id, int company_id, int lastSyncID)
        {
            // Same bound as MarkAllNotificationAsRead, for the seen flag and seen_on.
            context.conn.Execute(@"UPDATE company_user_notification SET seen_by_target = true, seen_on = now()
                        WHERE target_id = @person_id AND company_id = @company_id AND notification_id <= @lastSyncID AND seen_by_target = false;",
                new { person_id, company_id, lastSyncID });
        }

        public void MarkNotificationAsSentByEmail(int notification_id)
        {
            // Wraps the id in a one-item list for the shared update.
            MarkMultipleNotificationsAsSentByEmail(new List<int> { notification_id });
        }

        public void MarkMultipleNotificationsAsSentByEmail(List<int> notificationIDs)
        {
            // The list goes in as an array for ANY; an empty list matches no rows.
            context.conn.Execute(@"UPDATE company_user_notification SET is_email_sent = true WHERE notification_id = ANY(@ids);",
                new { ids = notificationIDs.ToArray() });
        }

        public void DeleteNotificationBasedOnTypeAndTargetID(int type_id, int target_id, int company_id, int related_object_id)
        {
            // Removes every row that matches all four values, not just one.
            context.conn.Execute(@"DELETE FROM company_user_notification
                        WHERE type = @type_id AND target_id = @target_id AND company_id = @company_id AND related_object_id = @related_object_id;",
                new { type_id, target_id, company_id, related_object_id });
        }
    }
}
