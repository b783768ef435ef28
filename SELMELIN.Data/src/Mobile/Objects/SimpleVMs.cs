/*
 * Plain data holders for the mobile side: industries, message and notification summaries and full
 * records, a person, a profile of per-folder counters and settings, approval submissions, and
 * grouped translation lists. Most classes set every property to zero, an empty string or a default
 * date in their constructor, so a fresh instance has no null strings. The two approval-submission
 * classes have no constructor and keep the language defaults, including null strings and a null
 * items list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SELMELIN.Data.Mobile.Objects
{
    /// <summary>
    /// Carries [Serializable], as do NotificationInfo and the two submission classes; the other
    /// classes here do not.
    /// </summary>
    [Serializable]
    public class Industry
    {
        /// <summary>
        /// All three numeric fields start at 0 and title starts empty, so an unfilled instance is
        /// recognisable only by those zero values.
        /// </summary>
        public Industry()
        {
            ID = 0;
            industry_id = 0;
            parent_id = 0;
            title = string.Empty;
        }

        public int ID { get; set; }
        public int industry_id { get; set; }
        public int parent_id { get; set; }
        public string title { get; set; }
    }

    /// <summary>
    /// Summary form of a message: compared with MessageVM it has no body, person_id, delivered,
    /// message_type or last_date.
    /// </summary>
    public class MessageInfo
    {
        public MessageInfo()
        {
            ID = 0;
            message_id = 0;
            subject = string.Empty;
            // new DateTime() is DateTime.MinValue, so an unset create_date reads as that minimum
            // rather than as null.
            create_date = new DateTime();
            folder_id = 0;
            // Like the other flags in these classes, read is an int rather than a bool and starts
            // at 0.
            read = 0;

            folder = string.Empty;

            sender = string.Empty;
            sender_username = string.Empty;
            // receipients and receipient_usernames are single strings, not lists, and both start
            // empty.
            receipients = string.Empty;
            receipient_usernames = string.Empty;
        }

        /// <summary>
        /// ID and message_id are separate keys, both starting at 0.
        /// </summary>
        public int ID { get; set; }
        public int message_id { get; set; }
        public string subject { get; set; }
        public DateTime create_date { get; set; }
        public int folder_id { get; set; }
        public int read { get; set; }


        public string folder { get; set; }

        public string sender { get; set; }
        public string sender_username { get; set; }
        public string receipients { get; set; }
        public string receipient_usernames { get; set; }
    }

    /// <summary>
    /// Full message record: it adds the body, person_id, the delivered and message_type values and
    /// last_date to the fields MessageInfo carries.
    /// </summary>
    public class MessageVM
    {
        public MessageVM()
        {
            ID = 0;
            message_id = 0;
            person_id = 0;
            message = string.Empty;
            subject = string.Empty;
            read = 0;
            delivered = 0;
            message_type = 0;
            // Both dates start at DateTime.MinValue.
            create_date = new DateTime();
            last_date = new DateTime();
            folder_id = 0;
            
            folder = string.Empty;

            sender = string.Empty;
            sender_username = string.Empty;
            receipients = string.Empty;
            receipient_usernames = string.Empty;
        }

        public int ID { get; set; }
        public int message_id { get; set; }
        public int person_id { get; set; }
        public string message { get; set; }
        public string subject { get; set; }
        public int delivered { get; set; }
        public int read { get; set; }
        public int message_type { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_date { get; set; }
        public int folder_id { get; set; }

        public string folder { get; set; }

        public string sender { get; set; }
        public string sender_username { get; set; }
        public string receipients { get; set; }
        public string receipient_usernames { get; set; }
    }


    /// <summary>
    /// Summary form of a notification; NotificationVM adds person_id, source, message, type, sticky
    /// and last_date.
    /// </summary>
    [Serializable]
    public class NotificationInfo
    {
        public NotificationInfo()
        {
            ID = 0;
            notification_id = 0;
            
            subject = string.Empty;
            create_date = new DateTime();
            folder_id = 0;
            read = 0;

            folder = string.Empty;
        }

        public int ID { get; set; }
        public int notification_id { get; set; }

        public string subject { get; set; }
        public DateTime create_date { get; set; }
        public int folder_id { get; set; }
        public int read { get; set; }


        public string folder { get; set; }
    }

    /// <summary>
    /// Full notification record; unlike MessageVM, its type is a string and it has an int sticky
    /// flag, defaulting to empty and 0.
    /// </summary>
    public class NotificationVM
    {
        public NotificationVM()
        {
            ID = 0;
            notification_id = 0;
            person_id = 0;
            source = string.Empty;
            message = string.Empty;
            subject = string.Empty;
            read = 0;
            type = string.Empty;
            sticky = 0;
            create_date = new DateTime();
            last_date = new DateTime();
            folder_id = 0;
            
            folder = string.Empty;
        }

        public int ID { get; set; }
        public int notification_id { get; set; }
        public int person_id { get; set; }
        public string source { get; set; }
        public string message { get; set; }
        public string subject { get; set; }
        public int read { get; set; }
        public string type { get; set; }
        public int sticky { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_date { get; set; }
        public int folder_id { get; set; }
        
        public string folder { get; set; }
    }

    /// <summary>
    /// title and gender are ints, not strings, and both start at 0.
    /// </summary>
    public class PersonVM
    {
        public PersonVM()
        {
            ID = 0;
            person_id = 0;
            username = string.Empty;
            title = 0;
            gender = 0;
            first_name = string.Empty;
            last_name = string.Empty;
            // image_icon stays null, unlike the string fields, so code reading it must allow for
            // no image.
            image_icon = null;
        }

        public int ID { get; set; }
        public int person_id { get; set; }
        public string username { get; set; }
        public int title { get; set; }
        public int gender { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public byte[] image_icon { get; set; }
    }

    /// <summary>
    /// Per-user profile holding identity and company keys, the License and Vehicle ints, the
    /// SimpleApproval flag, and counters per folder for notifications, approvals, expenses, expense
    /// approvals, messages and chats. It also holds three optional expense custom groups.
    /// </summary>
    public class ProfileInfo
    {
        public ProfileInfo()
        {
            ID = 0;
            person_id = 0;
            expense_role_id = 0;

            company_id = 0;
            License = 0;
            Vehicle = 0;

            SimpleApproval = false;


            notifications_Pending_Count = 0;
            notifications_Inbox_Count = 0;
            notifications_Archive_Count = 0;

            approvals_Pending_Count = 0;
            approvals_Approved_Count = 0;
            approvals_Disapproved_Count = 0;

            expenses_Open_Count = 0;
            expenses_Pending_Count = 0;
            expenses_Closed_Count = 0;

            expenseApprovals_Pending_Count = 0;
            expenseApprovals_Approved_Count = 0;
            expenseApprovals_Disapproved_Count = 0;


            expense_custom_group_a_used = false;
            expense_custom_group_b_used = false;
            expense_custom_group_c_used = false;

            expense_custom_group_a_name = string.Empty;
            expense_custom_group_b_name = string.Empty;
            expense_custom_group_c_name = string.Empty;


            message_Pending_Count = 0;
            message_Inbox_Count = 0;
            message_Archive_Count = 0;
            message_Sent_Count = 0;
            message_Drafts_Count = 0;


            // Every counter starts at 0, and every custom group starts unused with an empty name.
            chat_Pending_Count = 0;
        }

        public int ID { get; set; }
        public int person_id { get; set; }
        public int company_id { get; set; }
        public int expense_role_id { get; set; }


        public int License { get; set; }
        public int Vehicle { get; set; }

        public bool SimpleApproval { get; set; }


        public int notifications_Pending_Count { get; set; }
        public int notifications_Inbox_Count { get; set; }
        public int notifications_Archive_Count { get; set; }

        public int approvals_Pending_Count { get; set; }
        public int approvals_Approved_Count { get; set; }
        public int approvals_Disapproved_Count { get; set; }

        public int expenses_Open_Count { get; set; }
        public int expenses_Pending_Count { get; set; }
        public int expenses_Closed_Count { get; set; }

        public int expenseApprovals_Pending_Count { get; set; }
        public int expenseApprovals_Approved_Count { get; set; }
        public int expenseApprovals_Disapproved_Count { get; set; }


        /// <summary>
        /// Computed with no setter: true if any of the three groups is used. For example, a false,
        /// b true and c false gives true, while all false gives false.
        /// </summary>
        public bool expense_custom_groups_used { get { return expense_custom_group_a_used || expense_custom_group_b_used || expense_custom_group_c_used; } }

        public bool expense_custom_group_a_used { get; set; }
        public bool expense_custom_group_b_used { get; set; }
        public bool expense_custom_group_c_used { get; set; }

        public string expense_custom_group_a_name { get; set; }
        public string expense_custom_group_b_name { get; set; }
        public string expense_custom_group_c_name { get; set; }


        public int message_Pending_Count { get; set; }
        public int message_Inbox_Count { get; set; }
        public int message_Archive_Count { get; set; }
        public int message_Sent_Count { get; set; }
        public int message_Drafts_Count { get; set; }


        public int chat_Pending_Count { get; set; }
    }

    /// <summary>
    /// Has no constructor, so comments and date start null, the ints start at 0 and response starts
    /// false.
    /// </summary>
    [Serializable]
    public class SubmitApproval
    {
        public int company_id { get; set; }
        public int quote_id { get; set; }
        public string comments { get; set; }
        public bool response { get; set; }
        /// <summary>
        /// date is a string, not a DateTime.
        /// </summary>
        public string date { get; set; }
    }


    /// <summary>
    /// Like SubmitApproval but keyed by expense_id, with an approved_amount and per-item entries;
    /// with no constructor, items starts null rather than empty.
    /// </summary>
    [Serializable]
    public class SubmitExpenseApproval
    {
        public int company_id { get; set; }
        public int expense_id { get; set; }
        public string comments { get; set; }
        /// <summary>
        /// Uses decimal rather than double, so the amount keeps exact decimal digits.
        /// </summary>
        public decimal approved_amount { get; set; }
        public bool response { get; set; }
        public string date { get; set; }

        public List<ExpenseApprovalItem> items { get; set; }
    }


    /// <summary>
    /// One translation entry whose numeric fields start at 0 and whose langugage and translation
    /// strings start empty.
    /// </summary>
    public class TranslationItem
    {
        public TranslationItem()
        {
            ID = 0;
            item_id = 0;
            item_translation_code = 0;
            langugage = string.Empty;
            translation = string.Empty;
        }

        public int ID { get; set; }
        public int item_id { get; set; }
        public int item_translation_code { get; set; }
        public string langugage { get; set; }
        public string translation { get; set; }
    }

    /// <summary>
    /// Eight separate translation lists, split into folders and statuses for expenses, requests,
    /// notifications, approvals and messages.
    /// </summary>
    public class TranslationsInfo
    {
        /// <summary>
        /// All eight lists start empty so callers can Add at once, though a setter can still
        /// replace any of them with null.
        /// </summary>
        public TranslationsInfo()
        {
            ExpenseFolders = new List<TranslationItem>();
            ExpenseStatuses = new List<TranslationItem>();
            RequestFolders = new List<TranslationItem>();
            RequestStatuses = new List<TranslationItem>();
            NotificationsFolders = new List<TranslationItem>();
            ApprovalsFolders = new List<TranslationItem>();
            ApprovalsStatuses = new List<TranslationItem>();
            MessagesFolders = new List<TranslationItem>();
        }

        public List<TranslationItem> ExpenseFolders { get; set; }
        public List<TranslationItem> ExpenseStatuses { get; set; }

        public List<TranslationItem> RequestFolders { get; set; }
        public List<TranslationItem> RequestStatuses { get; set; }

        public List<TranslationItem> NotificationsFolders { get; set; }

        public List<TranslationItem> ApprovalsFolders { get; set; }
        public List<TranslationItem> ApprovalsStatuses { get; set; }

        public List<TranslationItem> MessagesFolders { get; set; }
    }
}
