/*
 * Builds one queue row per targeted person for background notifications and passes queue updates
 * and queries through to MobileappBackgroundNotificationQueueRepository.
 * AddNewUserNotificationQueue takes one notification by id, or every notification the repository
 * returns as valid. It expands each notification's target audience of individual members, member
 * groups and member segments into a distinct list of person ids. It then deletes queue rows for
 * people no longer targeted, refreshes message and data on rows that already exist, and creates
 * pending unread rows for everyone else. AddNewUserNotificationQueue, GetNotification and
 * GetPushQue have no try/catch, so repository exceptions reach the caller, while the two update
 * methods log and return false.
 */
namespace SELMELIN.Data.Services.MobileApp {
    #region using

    using SELMELIN.POCOs.MobileApp;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SELMELIN.POCOs;
    using SELMELIN.Data.Repositories;
    using SynoTo.Data;
    using SELMELIN.POCOs.Helpers;
    using System.Web;
    using static SELMELIN.POCOs.Enums;
    using SELMELIN.Data.Repositories.Classes.MobileApp;
    using SELMELIN.POCOs.Magazine;
    using SELMELIN.Data.Repositories.Classes.Magazine;

    #endregion using

    public class MobileappBackgroundNotificationQueueService {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }

        /// <summary>
        /// Holds the per-person queue rows; the injecting constructor receives it through the
        /// parameter named questionGroupRepo.
        /// </summary>
        private MobileappBackgroundNotificationQueueRepository NotificationRepo { get; set; }

        private BackgroundNotificationRepository backgroundNotificationRepo { get; set; }

        private BackgroundNotificationTargetAudienceRepository backgroundNotificationTargetAudienceRepo { get; set; }

        private MemberGroupMemberRepository memberGroupMemberRepo { get; set; }

        private MyProductMemberSegmentMemberRepository myProductMemberSegmentMemberRepo { get; set; }

        #region Constructor

        public MobileappBackgroundNotificationQueueService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            NotificationRepo = new MobileappBackgroundNotificationQueueRepository(dbconnstr, dbprovider, "id");
            backgroundNotificationRepo = new BackgroundNotificationRepository(dbconnstr, dbprovider, "id");
            backgroundNotificationTargetAudienceRepo = new BackgroundNotificationTargetAudienceRepository(dbconnstr, dbprovider, "id");

            memberGroupMemberRepo = new MemberGroupMemberRepository(dbconnstr, dbprovider, "id");
            myProductMemberSegmentMemberRepo = new MyProductMemberSegmentMemberRepository(dbconnstr, dbprovider, "id");

            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MobileappBackgroundNotificationQueueService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            NotificationRepo = new MobileappBackgroundNotificationQueueRepository(dbconnstr, dbprovider, "id");
            backgroundNotificationRepo = new BackgroundNotificationRepository(dbconnstr, dbprovider, "id");
            backgroundNotificationTargetAudienceRepo = new BackgroundNotificationTargetAudienceRepository(dbconnstr, dbprovider, "id");

            memberGroupMemberRepo = new MemberGroupMemberRepository(dbconnstr, dbprovider, "id");
            myProductMemberSegmentMemberRepo = new MyProductMemberSegmentMemberRepository(dbconnstr, dbprovider, "id");
        }

        public MobileappBackgroundNotificationQueueService(MobileappBackgroundNotificationQueueRepository questionGroupRepo
                                                           , BackgroundNotificationRepository backgroundNotificationRepo
                                                           , BackgroundNotificationTargetAudienceRepository backgroundNotificationTargetAudienceRepo
                                                           , MemberGroupMemberRepository memberGroupMemberRepo
                                                           , MyProductMemberSegmentMemberRepository myProductMemberSegmentMemberRepo)
        {
            this.NotificationRepo = questionGroupRepo;
            this.backgroundNotificationRepo = backgroundNotificationRepo;
            this.backgroundNotificationTargetAudienceRepo = backgroundNotificationTargetAudienceRepo;

            this.memberGroupMemberRepo = memberGroupMemberRepo;
            this.myProductMemberSegmentMemberRepo = myProductMemberSegmentMemberRepo;
        }

        #endregion Constructor

        /// <summary>
        /// notification_id 0 (the default) processes every valid notification; any other value
        /// processes just that one. person_id and company_id do not affect who is targeted; they
        /// are only passed on to each queue upsert.
        /// </summary>
        public void AddNewUserNotificationQueue(int person_id, int company_id, int notification_id = 0)
        {
            // Get all not expired background notification.
            List<BackgroundNotificationDetail> validBgNotifications = new List<BackgroundNotificationDetail>();
            if (notification_id != 0) // For single background notification
            {
                // FirstOrDefault yields null when no row has that id, in which case the list stays
                // empty and nothing is queued.
                BackgroundNotification notification = backgroundNotificationRepo.GetData(" id = " + notification_id).FirstOrDefault();
                if (notification != null)
                {
                    var bgNotification = new BackgroundNotificationDetail(notification);
                    validBgNotifications.Add(bgNotification);
                }
            }
            else // For all list of background notification
            {
                // Which notifications count as valid is decided by the repository, and a null
                // result is handled by the check below.
                validBgNotifications = backgroundNotificationRepo.GetAllValidBackgroundNotification();
            }

            if (validBgNotifications != null && validBgNotifications.Count > 0)
            {
                foreach (var bgNotification in validBgNotifications)
                {
                    // Get the audience of each notification
                    List<BackgroundNotificationTargetAudienceDetail> targetAudience = backgroundNotificationTargetAudienceRepo.GetValidTargetAudience(bgNotification.id);

                    if (targetAudience != null && targetAudience.Count > 0)
                    {
                        List<int> personIds = new List<int>();
                        foreach (var audience in targetAudience)
                        {
                            // audience_type is compared with the integer values of
                            // MagNotificationBatchTargetAudience; entries of any other type add no
                            // one.
                            if (audience.audience_type == (int)MagNotificationBatchTargetAudience.IndividualMembers)
                            {
                                personIds.Add(audience.item_id);
                            }
                            else if (audience.audience_type == (int)MagNotificationBatchTargetAudience.MemberGroups)
                            {
                                // Argument order differs between the two lookups: groups take
                                // company then item id, segments take item id then company.
                                var memberGroups = memberGroupMemberRepo.GetMemberGroupListByGroupId(audience.company_id, audience.item_id);
                                if (memberGroups != null && memberGroups.Count > 0)
                                {
                                    foreach (var members in memberGroups)
                                    {
                                        personIds.Add(members.person_id);
                                    }
                                }
                            }
                            else if (audience.audience_type == (int)MagNotificationBatchTargetAudience.MemberSegments)
                            {
                                var memberSegment = myProductMemberSegmentMemberRepo.GetMemberListByMemberSegmentId(audience.item_id, audience.company_id);
                                if (memberSegment != null && memberSegment.Count > 0)
                                {
                                    foreach (var members in memberSegment)
                                    {
                                        // Segment members are identified by member_id, which is
                                        // added to the same list as person ids.
                                        personIds.Add(members.member_id);
                                    }
                                }
                            }
                        }

                        // Distinct removes overlaps, so someone targeted in several ways gets one
                        // queue row: individual 12, group {12, 15} and segment {15, 20} give 12,
                        // 15, 20.
                        personIds = personIds.Distinct().ToList();
                        // When the audience resolves to no one, this whole block is skipped, so
                        // existing queue rows for the notification are left as they are.
                        if (personIds != null && personIds.Count > 0)
                        {
                            // Clean the list before adding it to the notification queue
                            var validQueue = NotificationRepo.GetData(" background_notification_id = " + bgNotification.id).ToList();
                            
                            // Rows deleted here stay in validQueue, but the lookup below only
                            // searches for targeted persons, so those rows are never matched
                            // again.
                            foreach (var unread in validQueue.Where(x => !personIds.Contains(x.person_id)).ToList())
                            {
                                NotificationRepo.Delete(unread);
                            }

                            //loop all member/person and insert into mobile app background queue if individual is not previously notify
                            foreach (var single_person_id in personIds)
                            {
                                // Fill in queue data
                                MobileappBackgroundNotificationQueueDetail bgNoticicationQueue = new MobileappBackgroundNotificationQueueDetail();
                               
                                // If a person has several rows for this notification, only the
                                // first one found is refreshed.
                                var existingUnreadNotification = validQueue.Where(x => x.person_id == single_person_id).FirstOrDefault();
                                if (existingUnreadNotification != null)
                                {
                                    // An existing row is copied and then gets the notification's
                                    // current content, so edits to the notification reach people
                                    // already queued.
                                    bgNoticicationQueue = new MobileappBackgroundNotificationQueueDetail(existingUnreadNotification);
                                    bgNoticicationQueue.message = bgNotification.content;
                                    // The data payload is built by string concatenation, with both
                                    // values quoted as strings: entity_type "article" and
                                    // entity_id 42 give
                                    // {"entity_type":"article","entity_id":"42"}.
                                    bgNoticicationQueue.data = "{\"entity_type\":\"" + bgNotification.entity_type + "\",\"entity_id\":\"" + bgNotification.entity_id + "\"}";
                                }
                                else
                                {
                                    // New rows start as Pending and unread, linked to the
                                    // notification, for people with no row yet.
                                    var unreadNotificaitonQueue = new MobileappBackgroundNotificationQueueDetail()
                                    {
                                        person_id = single_person_id,
                                        message = bgNotification.content,
                                        data = "{\"entity_type\":\"" + bgNotification.entity_type + "\",\"entity_id\":\"" + bgNotification.entity_id + "\"}",
                                        status = (int)PushNotificationStatus.Pending,
                                        is_read = false,
                                        background_notification_id = bgNotification.id
                                    };
                                    bgNoticicationQueue = unreadNotificaitonQueue;
                                }
                                // Every targeted person is upserted on every run, even when the
                                // row is unchanged.
                                NotificationRepo.UpsertMobileappBackgroundNotificationQueue(bgNoticicationQueue, person_id, company_id);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns the repository's result, or false after logging if the call throws.
        /// </summary>
        public bool UpdateMobileappBackgroundNotificationQueue(int backgroundNotificationId)
        {
            try
            {
                return NotificationRepo.UpdateMobileappBackgroundNotificationQueueDetail(backgroundNotificationId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:BackgroundNotificationService:DeleteBackgroundNotification", "Background Notification ID : " + backgroundNotificationId);

                return false;
            }
        }

        /// <summary>
        /// Same pattern for a single push queue entry, identified by its own id: the repository's
        /// result, or false after logging.
        /// </summary>
        public bool UpdatePushQueNotificationQueue(int id)
        {
            try
            {
                return NotificationRepo.UpdatePushQueue(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:BackgroundNotificationService:DeleteBackgroundNotification", "Background Notification ID : " + id);

                return false;
            }
        }

        /// <summary>
        /// No try/catch here, so exceptions from the repository reach the caller.
        /// </summary>
        public List<NotificationDTO> GetNotification(int companyID, int status, InputNotificationDTO date)
        {
            return NotificationRepo.GetNotificationDetails(companyID, status, date);
        }

        public List<NotificationDTO> GetPushQue(int companyID, int status, InputNotificationDTO date)
        {
            return NotificationRepo.Getpushqueue(companyID, status, date);
        }
    }
}
