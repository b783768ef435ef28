/*
 * Defines the notification record and the objects built from it for display and mail.
 * Notification's typed constructor fills issuer, target, related object, company and type, and
 * supplies a placeholder title and content for each known type when none is passed.
 * NotificationDTO repeats those fields, adds description strings for issuer, target and related
 * object, and GetDescriptionForMail turns its type and content into a labelled line.
 * NotificationWidgetHelper bundles a list of DTOs with unread and unseen totals, and
 * NotificationWidgetUnreadUnseenCounts carries just those two totals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.Notifications
{
    public class Notification : IObjectWithState
    {
        public int notification_id { get; set; }

        /// <summary>
        /// Holds the integer value of Enums.NotificationType; the typed constructor casts the enum
        /// into it, and GetDescriptionForMail compares against the same casts.
        /// </summary>
        public int type { get; set; }

        public string title { get; set; }

        public string content { get; set; }

        public int issuer_id { get; set; }

        public int target_id { get; set; }

        public int related_object_id { get; set; }

        public DateTime create_date { get; set; }

        public bool read_by_target { get; set; }

        /// <summary>
        /// Nullable, so a notification never read keeps null here; nothing in this class sets it
        /// together with read_by_target.
        /// </summary>
        public DateTime? read_on { get; set; }

        public int company_id { get; set; }

        public bool seen_by_target { get; set; }

        /// <summary>
        /// Nullable like read_on, and likewise not tied to seen_by_target by any code in this
        /// class.
        /// </summary>
        public DateTime? seen_on { get; set; }   
         
        public bool is_email_sent { get; set; }
        /// <summary>
        /// IgnoreMap makes AutoMapper skip State when mapping this type.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Leaves every member at its default: numbers 0, flags false, strings null and create_date
        /// DateTime.MinValue.
        /// </summary>
        public Notification()
        {
                
        }

        /// <summary>
        /// Sets only issuer, target, related object, type, company, title and content; create_date,
        /// the read and seen members, is_email_sent and State keep their defaults, so create_date
        /// is DateTime.MinValue unless the caller assigns it.
        /// </summary>
        public Notification(int issuerID, int targetID, int relObjID, Enums.NotificationType type, int companyID, string title = "", string content = "")
        {
            issuer_id = issuerID;
            target_id = targetID;
            related_object_id = relObjID;
            this.type = (int)type;
            company_id = companyID;

            //If there is passed a title, use it instead of the default title.
            if (string.IsNullOrEmpty(title) == false)
            {
                // Because the test is IsNullOrEmpty, passing "" is the same as passing nothing:
                // for MyTasks_RejectedTask the title still becomes "Approval Request Rejected."
                // rather than empty.
                this.title = title;
            }
            else
            {
                // The defaults are templates holding bracketed tokens such as [User] and
                // [TaskCode]; this class never replaces them, so the title keeps the literal
                // tokens.
                switch (type)
                {
                    case Enums.NotificationType.MyTasks_UserMadeComment:
                        this.title = "[User] commented on Task [TaskCode].";
                        break;
                    case Enums.NotificationType.MyTasks_TaskActionPublished:
                        this.title = "Action [ActionCode] is now Published.";
                        break;
                    case Enums.NotificationType.MyTasks_TaskActionCompleted:
                        this.title = "Action [ActionCode] is now Completed.";
                        break;
                    case Enums.NotificationType.MyTasks_TaskRequestReview:
                        this.title = "Review Requested by [Assignee].";
                        break;
                    case Enums.NotificationType.MyTasks_CannotBeDone:
                        this.title = "[User] cannnot complete Task [TaskCode].";
                        break;
                    case Enums.NotificationType.MyTasks_Reassign_Task:
                        this.title = "You have been assigneed Task [TaskCode].";
                        break;
                    case Enums.NotificationType.MyTasks_RejectedTask:
                        this.title = "Approval Request Rejected.";
                        break;
                    case Enums.NotificationType.MyTasks_AcceptedTask:
                        this.title = "Approval Request Accepted.";
                        break;
                    case Enums.NotificationType.MyTasks_User_Batch_Notification:
                        this.title = "Task [TaskCodeTitle].";
                        break;
                    case Enums.NotificationType.MyTasks_Restart_Task:
                        this.title = "Task [TaskCode] is back In Progress.";
                        break;
                    case Enums.NotificationType.MyTasks_WarningCompletionTask:
                        this.title = "[Time] Left for Task [TaskCode].";
                        break;
                    case Enums.NotificationType.MyTasks_TaskActionRePublished:
                        // MyTasks_ClientMadeComment and MyTasks_UserChangeDueDate have no
                        // default here, so their title stays null unless passed in.
                        this.title = "Action [ActionCode] was Re-published according to its scheduler.";
                        break;
                }
            }

            //If there is passed a content, use it instead of the default content.
            if (string.IsNullOrEmpty(content) == false)
            {
                // Title and content are decided independently, so passing a title but no content
                // gives the custom title with the type's default content.
                this.content = content;
            }
            else
            {
                // MyTasks_ClientMadeComment, MyTasks_UserChangeDueDate and any other type without
                // a case leave content null, while MyTasks_User_Batch_Notification sets it to an
                // empty string instead.
                switch (type)
                {
                    case Enums.NotificationType.MyTasks_UserMadeComment:
                        this.content = "[FirstWords]";
                        break;
                    case Enums.NotificationType.MyTasks_TaskActionPublished:
                        this.content = "[ActionTitle]";
                        break;
                    case Enums.NotificationType.MyTasks_TaskActionCompleted:
                        this.content = "[ActionTitle]";
                        break;
                    case Enums.NotificationType.MyTasks_TaskRequestReview:
                        this.content = "[TaskTitle]";
                        break;
                    case Enums.NotificationType.MyTasks_CannotBeDone:
                        this.content = "[TaskTitle]";
                        break;
                    case Enums.NotificationType.MyTasks_Reassign_Task:
                        this.content = "[TaskTitle]";
                        break;
                    case Enums.NotificationType.MyTasks_RejectedTask:
                        this.content = "[TaskCodeTitle]";
                        break;
                    case Enums.NotificationType.MyTasks_AcceptedTask:
                        this.content = "[TaskCodeTitle]";
                        break;
                    case Enums.NotificationType.MyTasks_User_Batch_Notification:
                        this.content = "";
                        break;
                    case Enums.NotificationType.MyTasks_Restart_Task:
                        this.content = "[TaskTitle]";
                        break;
                    case Enums.NotificationType.MyTasks_WarningCompletionTask:
                        this.content = "[TaskTitle]";
                        break;
                    case Enums.NotificationType.MyTasks_TaskActionRePublished:
                        this.content = "[ActionTitle]";
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Carries the Notification fields plus issuer_description, target_description and
    /// related_object_desription, with no State member and no constructor logic.
    /// </summary>
    public class NotificationDTO
    {
        public int notification_id { get; set; }

        public int type { get; set; }

        public string title { get; set; }

        public string content { get; set; }

        public int issuer_id { get; set; }

        public string issuer_description { get; set; }

        public int target_id { get; set; }

        public string target_description { get; set; }

        public int related_object_id { get; set; }

        public string related_object_desription { get; set; }

        public DateTime create_date { get; set; }

        public bool read_by_target { get; set; }

        public DateTime? read_on { get; set; }

        public int company_id { get; set; }

        public bool seen_by_target { get; set; }

        public DateTime? seen_on { get; set; }   
         
        public bool is_email_sent { get; set; }

        /// <summary>
        /// Prefixes content with a label chosen by type: MyTasks_TaskActionCompleted with content
        /// "[ActionTitle]" gives "Completed Action: [ActionTitle]". Null content yields just the
        /// label, since both + and string.Format treat null as empty, and a type without a case
        /// returns string.Empty.
        /// </summary>
        public string GetDescriptionForMail()
        {
            switch (type)
            {
                case (int) Enums.NotificationType.MyTasks_UserMadeComment:
                    return "Comment: " + content;
                // Published and re-published actions share one label.
                case (int)Enums.NotificationType.MyTasks_TaskActionPublished:
                case (int)Enums.NotificationType.MyTasks_TaskActionRePublished:
                    return string.Format("Published Action: {0}", content);
                case (int)Enums.NotificationType.MyTasks_TaskActionCompleted:
                    return "Completed Action: " + content;
                case (int)Enums.NotificationType.MyTasks_TaskRequestReview:
                    return "Task that was requested for review: " + content;
                case (int)Enums.NotificationType.MyTasks_CannotBeDone:
                    return "Task which was marked as Cannot Be Done: " + content;
                // Unlike the Notification constructor, this switch has cases for
                // MyTasks_ClientMadeComment and MyTasks_UserChangeDueDate, both labelled "Task: ".
                case (int)Enums.NotificationType.MyTasks_ClientMadeComment:
                    return "Task: " + content;
                case (int)Enums.NotificationType.MyTasks_RejectedTask:
                    return "Request of Task: " + content;
                case (int)Enums.NotificationType.MyTasks_AcceptedTask:
                    return "Request of Task: " + content;
                case (int)Enums.NotificationType.MyTasks_User_Batch_Notification:
                    return "Notification: " + content;
                case (int)Enums.NotificationType.MyTasks_Restart_Task:
                    return "Get on with Task: " + content;
                case (int)Enums.NotificationType.MyTasks_WarningCompletionTask:
                    return "Get on with Task: " + content;
                case (int)Enums.NotificationType.MyTasks_Reassign_Task:
                    return "Task: " + content;
                case (int)Enums.NotificationType.MyTasks_UserChangeDueDate:
                    return "Task: " + content;
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Pairs the unread and unseen totals with no list of notifications; the parameterless
    /// constructor leaves both at 0.
    /// </summary>
    public class NotificationWidgetUnreadUnseenCounts
    {
        public int total_unread { get; set; }

        public int total_unseen { get; set; }

        public NotificationWidgetUnreadUnseenCounts() { }

        public NotificationWidgetUnreadUnseenCounts(int totalUnread, int totalUnseen)
        {
            total_unread = totalUnread;
            total_unseen = totalUnseen;
        }
    }

    public class NotificationWidgetHelper
    {
        public int latestSyncID { get; set; }

        /// <summary>
        /// Neither constructor sets this, so it stays 0 until assigned.
        /// </summary>
        public int CurrentNumNotif { get; set; }

        public int TotalUnseen { get; set; }

        public int TotalUnread { get; set; }

        public List<NotificationDTO> notifications { get; set; }

        /// <summary>
        /// Starts with an empty list, so notifications is not null after this constructor, unlike
        /// the other one when given null.
        /// </summary>
        public NotificationWidgetHelper()
        {
            notifications = new List<NotificationDTO>();
        }

        /// <summary>
        /// Keeps the passed list as is, a null list staying null, and takes latestSyncID from its
        /// first element in the caller's order: for ids [42, 17, 30] it is 42. A null or empty list
        /// leaves latestSyncID at 0.
        /// </summary>
        public NotificationWidgetHelper(List<NotificationDTO> notifications, int totalUnread, int totalUnseen)
        {
            this.notifications = notifications;
            if (this.notifications != null && this.notifications.Count > 0)
            {
                this.latestSyncID = this.notifications.FirstOrDefault().notification_id;
            }
            this.TotalUnread = totalUnread;
            this.TotalUnseen = totalUnseen;
        }
    }
}
