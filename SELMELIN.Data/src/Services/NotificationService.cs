/*
 * Service layer over the notification repositories. It creates immediate and scheduled (future)
 * notifications, reads and changes their read, seen, emailed and closed states, keeps per-company
 * notification settings with their send types, and turns one application event into emails or site
 * notifications according to those settings. Most methods pass straight through to a repository;
 * several catch exceptions, log the message through ErrorHandler and return an empty list or null
 * instead of throwing. Which repositories exist depends on the constructor used, so callers must
 * pick the constructor that matches the methods they call.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;
using SELMELIN.POCOs.Notifications;
using SELMELIN.Data.Repositories.Classes;
using static SELMELIN.POCOs.Enums;
using SELMELIN.Utilities;
using BTInfra.Data;
using SELMELIN.Data.Messaging;
using SELMELIN.POCOs.Profile;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services
{
    using Notification = SELMELIN.POCOs.Notifications.Notification;
    public class NotificationService
    {
        /// <summary>
        /// Connection string and provider for the company-setting repositories, set only by the
        /// five-argument constructor.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Connection string and provider for the notification and future-notification tables, set
        /// only by the two-argument constructor.
        /// </summary>
        private string dbconnstrFiles { get; set; }
        private string dbproviderFiles { get; set; }

        /// <summary>
        /// Each repository is created by only one of the two constructors, and the others stay
        /// null. A method that reaches a repository its constructor did not create fails with a
        /// NullReferenceException.
        /// </summary>
        private NotificationRepository notificationsRepo { get; set; }
        private FutureNotificationRepository futureNotificationRepo { get; set; }
        private CompanyNotificationRepository companyNotificationRepo { get; set; }
        private CompanyNotificationSendTypeRepository companyNotificationSendTypeRepo { get; set; }
        /// <summary>
        /// Turns the paging filters into a where collection and query text for
        /// GetCompanyNotifications.
        /// </summary>
        private SearchEngine searchEngine { get; set; }


        /// <summary>
        /// Prepares only the notification repository, keyed by notification_id, and the
        /// future-notification repository, keyed by record_id. The dispatch, read-state and
        /// future-notification methods depend on them.
        /// </summary>
        public NotificationService(string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstrFiles = dbConnStringFiles;
            this.dbproviderFiles = dbProviderFiles;

            this.notificationsRepo = new NotificationRepository(dbconnstrFiles, dbproviderFiles, "notification_id");
            this.futureNotificationRepo = new FutureNotificationRepository(dbconnstrFiles, dbproviderFiles, "record_id");
        }

        /// <summary>
        /// Prepares the company-setting and send-type repositories, both scoped to the given
        /// company, plus the search engine used by the company setup region.
        /// </summary>
        public NotificationService(string dbConnStringFiles, string dbProviderFiles, string dbConnString, string DbProvider, int company)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;

            companyNotificationRepo = new CompanyNotificationRepository(dbconnstr, dbprovider, "id", company);
            companyNotificationSendTypeRepo = new CompanyNotificationSendTypeRepository(dbconnstr, dbprovider, "id", company);
            searchEngine = new SearchEngine(dbconnstr, dbprovider);
        }

        

        #region --For notifications created real time; Issued API methods--
        /// <summary>
        /// Stores a notification the caller has already built and returns whatever the repository's
        /// Insert returns; ControlCompanyNotification dispatches through this overload.
        /// </summary>
        public Notification DispatchNotification(Notification data)
        {
            return notificationsRepo.Insert(data);
        }

        /// <summary>
        /// Builds a Notification from its parts and inserts it; title and content default to empty
        /// strings.
        /// </summary>
        public Notification DispatchNotification(int issuerID, int targetID, int relObjID, NotificationType type, int companyID, string title = "", string content = "")
        {
            var newNotification = new Notification(issuerID, targetID, relObjID, type, companyID, title, content);

            return notificationsRepo.Insert(newNotification);
        }
        #endregion

        #region --For future notifications created real time; issued using API methods--
        /// <summary>
        /// Inserts the future notification first, then writes its send types under the record_id of
        /// the returned row, because that id exists only after the insert. If the second call
        /// throws, the future notification row already exists with no send types.
        /// </summary>
        public FutureNotification DispatchFutureNotification(int issuerID, int targetID, int entityID, int eventType, int companyID, DateTime eventDate, string entityTitle, string entityDescription, int entityType, int[] notif_SendTypes)
        {

            var newFutureNotification = new FutureNotification()
            {
                event_type = eventType,
                target_id = targetID,
                entity_id = entityID,
                issuer_id = issuerID,
                event_datetime = eventDate,
                entity_title = entityTitle,
                entity_description = entityDescription,
                company_id = companyID,
                entity_type = entityType
            };

            var futurenotif = futureNotificationRepo.Insert(newFutureNotification);

            futureNotificationRepo.InsertNotificationSendType(futurenotif.record_id, notif_SendTypes, issuerID);

            return futurenotif;
        }
        #endregion

        #region --Common methods regardless of source of notifications--
        /// <summary>
        /// Returns the count of warning notifications already sent for this object, company, type
        /// and target, as the repository computes it.
        /// </summary>
        public int NumOfSentNotifications(int related_object_id, int company_id, int type, int target_id)
        {
            return notificationsRepo.NumOfSentWarningNotifications(related_object_id, company_id, type, target_id);
        }

        public List<NotificationDTO> GetNotificationsForUser(int personID, int companyID)
        {
            return notificationsRepo.GetNotificationsByTargetID(personID, companyID);
        }

        /// <summary>
        /// The approved types arrive as a single string passed unchanged to the repository; the
        /// result groups unseen notifications under an int key.
        /// </summary>
        public Dictionary<int, List<NotificationDTO>> GetAggregatedUnseenNotifications(string approvedNotificationTypes)
        {
            return notificationsRepo.GetAggregatedUnseenNotifications(approvedNotificationTypes);
        }

        /// <summary>
        /// Only the helper's latestSyncID is used; it is handed to the repository as the sync point
        /// for this person and company.
        /// </summary>
        public List<NotificationDTO> CheckForNewNotifications(int personID, int companyID, NotificationWidgetHelper helper)
        {
            return notificationsRepo.CheckForNewNotifications(personID, companyID, helper.latestSyncID);
        }

        public List<NotificationDTO> GetMoreNotifications(int personID, int companyID, int CurrentNumOfNotifs)
        {
            return notificationsRepo.GetMoreNotifications(personID, companyID, CurrentNumOfNotifs);
        }

        public void CloseNotificationsByTaskID(int taskID)
        {
            notificationsRepo.CloseNotificationsByTaskID(taskID);
        }

        public void CloseNotificationsByActionID(int actionID)
        {
            notificationsRepo.CloseNotificationsByActionID(actionID);
        }

        /// <summary>
        /// EventsCommaSep is a comma-separated list of event types passed as text. Any exception is
        /// logged and an empty list is returned, so callers cannot tell a failure from having no
        /// pending records.
        /// </summary>
        public List<FutureNotification> GetUnsentFutureNotificationsWithTypeAndEvents(int entity_type, string EventsCommaSep)
        {
            try
            {
                return futureNotificationRepo.GetUnsentFutureNotificationsWithTypeAndEvents(entity_type, EventsCommaSep);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services.NotificationService:GetUnsentFutureNotifications", string.Empty);
                return new List<FutureNotification>();
            }
        }

        public NotificationWidgetUnreadUnseenCounts GetUnreadUnseenCount(int personID, int companyID)
        {
            return notificationsRepo.GetUnreadUnseenCount(personID, companyID);
        }

        public List<Notification> GetUnsentNotificationsByTypeID(NotificationType notif_type)
        {
            try
            {
                // The filter text is built from the enum's numeric value; for example, a type
                // whose value is 5 gives " type = 5 AND is_email_sent = false AND is_deleted =
                // false".
                return notificationsRepo.GetData(string.Format(" type = {0} AND is_email_sent = false AND is_deleted = false",(int)notif_type)).ToList();
            }
            catch (Exception ex)
            {
                // Any failure is logged and yields an empty list, the same result as finding no
                // unsent rows.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services.NotificationService:GetUnsentNotificationsByTypeID", string.Empty);
                return new List<Notification>();
            }
        }

        //To check if notifications already got inserted today
        public bool HasTodayNotificationsInserted(int related_object_id, int company_id, int notif_type)
        {
            return notificationsRepo.HasTodayNotificationsInserted(related_object_id, company_id, notif_type);
        }

        public bool HasTodayFutureNotificationsInserted(int related_object_id, int company_id, int notif_type)
        {
            // This future-notification check is answered by the notification repository, not by
            // futureNotificationRepo.
            return notificationsRepo.HasTodayFutureNotificationsInserted(related_object_id, company_id, notif_type);
        }

        //User interactions
        public bool MarkNotificationAsRead(int notification_id, int companyID)
        {
            // Marking as read takes the company id, while MarkNotificationAsUnread takes only the
            // notification id.
            return notificationsRepo.MarkNotificationAsRead(notification_id, companyID);
        }

        public bool MarkNotificationAsUnread(int notification_id)
        {
            return notificationsRepo.MarkNotificationAsUnread(notification_id);
        }

        public void MarkAllNotificationsAsRead(int person_id, int company_id, int lastSyncID)
        {
            // lastSyncID is passed with the person and company so the repository can limit which
            // notifications are marked.
            notificationsRepo.MarkAllNotificationAsRead(person_id, company_id, lastSyncID);
        }

        public void MarkNotificationsAsSeen(int person_id, int company_id, int lastSyncID)
        {
            notificationsRepo.MarkNotificationsAsSeen(person_id, company_id, lastSyncID);
        }

        public void MarkNotificationAsSentByEmail(int notification_id)
        {
            notificationsRepo.MarkNotificationAsSentByEmail(notification_id);
        }

        public void MarkMultipleNotificationsAsSentByEmail(List<int> notificationIDs)
        {
            notificationsRepo.MarkMultipleNotificationsAsSentByEmail(notificationIDs);
        }

        public void RemoveNotificationsBasedOnTargetAndTypeID(int type_id, int target_id, int company_id, int related_object_id)
        {
            // The arguments reach the repository in the order type, target, company, related
            // object, which differs from the order in the method name.
            notificationsRepo.DeleteNotificationBasedOnTypeAndTargetID(type_id, target_id, company_id, related_object_id);
        }

        public void MarkFutureNotificationAsSent(int record_id)
        {
            try
            {
                futureNotificationRepo.MarkFutureNotificationAsSent(record_id);
            }
            catch (Exception ex)
            {
                // Errors are logged with the record id and then swallowed, so the caller gets no
                // sign that the record may still be unsent.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services.NotificationService:MarkFutureNotificationAsSent", "Record ID: " + record_id);
            }
        }
        #endregion

        #region ----COMPAMY NOTIFICATION SETUP----

        /// <summary>
        /// Returns one page of company notification settings plus the page count and the total. The
        /// company_id equals filter is added to the caller's own PagingQuery object, so that object
        /// still holds the extra filter after the call.
        /// </summary>
        public object GetCompanyNotifications(PagingQuery Paging, int company_id)
        {
            var sQuery = string.Empty;
            dynamic whereCollection = new ExpandoObject();
            object returnData;
            Paging.filter.Add(new FilterNode(company_id.ToString(), "company_id", "equals", ""));

            // pageIndex and pageSize are parsed from strings, so non-numeric values throw
            // FormatException. The sort column comes from SortFieldOr with "id" as its argument.
            // Order is descending when sortOrder is empty or exactly "DESC"; any other value gives
            // ascending.
            var pgparam = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false,
            };

            int count;
            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills whereCollection and sQuery by reference. The page and the
                // total count are both queried with them, so they describe the same rows.
                searchEngine.FiltersAndWhere(ref whereCollection, ref sQuery, Paging); //generate search filters
                returnData = this.companyNotificationRepo.GetData(whereCollection, sQuery, pagingParams: pgparam);
                count = this.companyNotificationRepo.GetTotalCount(whereCollection, sQuery, pagingParams: pgparam);
            }
            else
            {
                count = this.companyNotificationRepo.GetTotalCount(null, pagingParams: pgparam);
                returnData = this.companyNotificationRepo.GetData(pagingParams: pgparam).ToList(); //pass no filters generated
            }

            // This is ceiling division: 45 records with pageSize 20 give (45 + 19) / 20 = 3 pages,
            // and 0 records give 0 pages. A pageSize of 0 throws DivideByZeroException.
            var pages = (count + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);

            return new { pages = pages, totalRecords = count, data = returnData };
        }

        /// <summary>
        /// An id of 0 means insert; any other id means update. Either way the send types are
        /// rewritten from the list, under the id of the company's notification row. Any failure is
        /// logged and null is returned.
        /// </summary>
        public CompanyNotification UpsertCompanyNotification(int person_id, int company_id, CompanyNotification company_notif)
        {
            try
            {
                // The list is captured before Insert or Update replaces company_notif, and it is
                // put back after the send types are written.
                var notif_send_types = company_notif.notif_send_type_lst;

                // last_user and company_id are always overwritten from the arguments, so any
                // values the caller put in them are ignored.
                company_notif.last_user = person_id;
                company_notif.company_id = company_id;


                if (company_notif.company_notification_id == 0)
                {
                    company_notif.create_user = person_id;
                    company_notif = this.companyNotificationRepo.Insert(company_notif);
                    // After an insert, the id the repository returns is copied into
                    // company_notification_id, which the send-type rows below use as notif_id.
                    company_notif.company_notification_id = company_notif.id;
                }
                else
                {
                    company_notif = this.companyNotificationRepo.Update(company_notif);
                }

                // All existing send-type rows for this notification are deleted and one row is
                // inserted for each type in the list. If the list is empty, the notification ends
                // up with no send types. A null list throws, which makes the method return null,
                // possibly after the delete has already run.

                //delete all notif send type
                this.companyNotificationSendTypeRepo.Delete(new CompanyNotificationSendType() { company_id = company_id, notif_id = company_notif.company_notification_id, create_user = person_id });

                //insert types
                foreach (var notif_send_type in notif_send_types)
                {
                    // create_date and last_update are each read from local DateTime.Now separately
                    // for every row.
                    this.companyNotificationSendTypeRepo.Insert(new CompanyNotificationSendType()
                    {
                        company_id = company_id,
                        notif_id = company_notif.company_notification_id,
                        notif_send_type = notif_send_type,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_user = person_id,
                        last_user = person_id
                    });
                }

                company_notif.notif_send_type_lst = notif_send_types;

                return company_notif;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:NotificationService:UpsertCompanyNotification", "personID |" + person_id.ToString() + " companyID |" + company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Upserts each item in turn. Items whose upsert returned null have already been logged and
        /// are left out, so the result can be shorter than the input and its positions may not
        /// match. A null input list is logged and yields null.
        /// </summary>
        public List<CompanyNotification> UpsertCompanyNotifications(int personID, int companyID, List<CompanyNotification> company_notifs)
        {
            try
            {
                var result = new List<CompanyNotification>();

                foreach (var notif in company_notifs)
                {
                    var res = UpsertCompanyNotification(personID, companyID, notif);
                    if (res != null)
                        result.Add(res);
                }

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:NotificationService:UpsertCompanyNotifications", "personID |" + personID.ToString() + " companyID |" + companyID.ToString());
                return null;
            }
        }
        #endregion

        #region ----COMPANY NOTIFICATION CONTROL----
        /// <summary>
        /// Looks up the company's active settings whose app_code matches the event code's
        /// description. It splits each setting's comma-separated send types: "2" sends one email to
        /// the resolved targets, "1" inserts one site notification per target, and other codes are
        /// skipped. NotifyTargetValue holds person, role or store ids depending on Target, and a
        /// Target outside these three does nothing. Example: send types "1,2" with Target Person
        /// and ids [4, 7] insert two notifications and send one email to both people.
        /// </summary>
        public void ControlCompanyNotification(NotificationType AppNotifCode, List<int> NotifyTargetValue, NotifyTarget Target, int relObjID, int CompanyID, int userID)
        {
            Notification newNotif = null;

            // Replaces the field with a repository built from the PgSqlServices connection string
            // and the Npgsql provider, scoped to CompanyID. The replacement stays on this instance
            // for later calls.
            companyNotificationRepo = new CompanyNotificationRepository(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "id", CompanyID);
            List<CompanyNotification> CompanyNotificationSettings = companyNotificationRepo.GetData(string.Format("company_id={0} AND active=true AND app_code='{1}'", CompanyID, AppNotifCode.GetDescription())).ToList();

            List<string> SendTo_lst = null;
            // CC_lst is never filled, so every email goes only to the To list.
            List<string> CC_lst = new List<string>();


            foreach (var notifSetting in CompanyNotificationSettings)
            {
                var notifSetting_sendTypes = notifSetting.notif_send_type.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries); //Splits the , comma seperated notif send type

                foreach (var notifSetting_sendType in notifSetting_sendTypes)
                {
                    if (notifSetting_sendType == "2") //if email
                    {
                        // A fresh To list is made for each email send type, so addresses never
                        // carry over from one setting to the next.
                        SendTo_lst = new List<string>();

                        switch (Target)
                        {
                            case NotifyTarget.Person:
                                // The person ids are resolved to people within the company, each
                                // address is collected, and one email is sent to all of them.
                                foreach (var person in PersonManager.GetPeopleByCompanyID(NotifyTargetValue, CompanyID))
                                {
                                    SendTo_lst.Add(person.email);
                                }

                                OldMessenger.SendEmail("Subject", "Message", SendTo_lst, CC_lst);
                                break;

                            case NotifyTarget.Role:
                                // Role ids resolve to the company's people who hold those roles.
                                foreach (var person in CompanyManager.GetPersonCompanyRoleByCompanyID(NotifyTargetValue, CompanyID))
                                {
                                    SendTo_lst.Add(person.email);
                                }

                                OldMessenger.SendEmail("Subject", "Message", SendTo_lst, CC_lst);
                                break;
                            case NotifyTarget.Store:
                                // Store ids resolve to the company's users of those stores.
                                foreach (var person in CompanyManager.GetCompanyStoreUsersByCompanyID(NotifyTargetValue, CompanyID))
                                {
                                    SendTo_lst.Add(person.email);
                                }

                                OldMessenger.SendEmail("Subject", "Message", SendTo_lst, CC_lst);
                                break;

                        }

                    }
                    else if (notifSetting_sendType == "1") //if site notification
                    {

                        switch (Target)
                        {
                            case NotifyTarget.Person:
                                // Person targets are used directly as ids, with no lookup, unlike
                                // in the email branch.
                                foreach (var person in NotifyTargetValue)
                                {
                                    newNotif = new Notification(person, (int)AppNotifCode, relObjID, AppNotifCode, CompanyID);
                                    this.DispatchNotification(newNotif);
                                }


                                break;

                            case NotifyTarget.Role:
                                // Role and store targets are resolved to people first, and each
                                // person_id gets its own notification.
                                foreach (var person in CompanyManager.GetPersonCompanyRoleByCompanyID(NotifyTargetValue, CompanyID))
                                {
                                    newNotif = new Notification(person.person_id, (int)AppNotifCode, relObjID, AppNotifCode, CompanyID);
                                    this.DispatchNotification(newNotif);
                                }

                                break;
                            case NotifyTarget.Store:
                                foreach (var person in CompanyManager.GetCompanyStoreUsersByCompanyID(NotifyTargetValue, CompanyID))
                                {
                                    newNotif = new Notification(person.person_id, (int)AppNotifCode, relObjID, AppNotifCode, CompanyID);
                                    this.DispatchNotification(newNotif);
                                }

                                break;

                        }

                    }
                }
            }

        }
        #endregion



    }
}
