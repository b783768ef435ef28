/*
 * Synchronises the stored target audience rows of one background notification with a submitted
 * list, comparing rows only by the pair of audience_type and item_id. Stored rows whose pair is
 * still submitted are saved again with fresh audit fields, pairs not yet stored are inserted with
 * the notification and company ids, and stored rows whose pair is no longer submitted are deleted.
 * A null list deletes every stored row. The method then reads the list again from the repository
 * so the caller gets the stored state, and on any exception it logs and returns null.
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

    #endregion using

    public class BackgroundNotificationTargetAudienceService {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Only the four-argument constructor sets this; the other constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private BackgroundNotificationTargetAudienceRepository backgroundNotificationTargetAudienceRepo { get; set; }

        #region Constructor

        public BackgroundNotificationTargetAudienceService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            backgroundNotificationTargetAudienceRepo = new BackgroundNotificationTargetAudienceRepository(dbconnstr, dbprovider, "id");

            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public BackgroundNotificationTargetAudienceService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            backgroundNotificationTargetAudienceRepo = new BackgroundNotificationTargetAudienceRepository(dbconnstr, dbprovider, "id");
        }

        public BackgroundNotificationTargetAudienceService(BackgroundNotificationTargetAudienceRepository backgroundNotificationTargetAudienceRepo)
        {
            this.backgroundNotificationTargetAudienceRepo = backgroundNotificationTargetAudienceRepo;
        }

        #endregion Constructor

        /// <summary>
        /// Worked example: stored pairs (1,5) and (2,7), submitted pairs (2,7) and (3,9) give
        /// current (2,7), which is re-saved, added (3,9), which is inserted, and removed (1,5),
        /// which is deleted by its id.
        /// </summary>
        public List<BackgroundNotificationTargetAudienceDetail> UpsertBackgroundNotificationTargetAudience(List<BackgroundNotificationTargetAudienceDetail> tags, int backgroundNotificationID, int personID, int companyID)
        {
            try
            {
                List<BackgroundNotificationTargetAudienceDetail> existingTags = new List<BackgroundNotificationTargetAudienceDetail>();

                // The stored rows are read before any comparison, so the three sets below all
                // reflect the state at the start of the call.
                existingTags = backgroundNotificationTargetAudienceRepo.GetBackgroundNotificationTargetAudienceList(backgroundNotificationID, companyID);
                if (tags != null)
                {
                    // Create lists of new tags - make sure there are no row numbers or edited dates

                    List<BackgroundNotificationTargetAudienceDetail> newTags = new List<BackgroundNotificationTargetAudienceDetail>();
                    foreach (var a in tags)
                    {
                        // Only the two key fields are copied, so the inserted rows carry none of
                        // the caller's id, notification, company or audit values.
                        newTags.Add(new BackgroundNotificationTargetAudienceDetail
                        {
                            audience_type = a.audience_type,
                            item_id = a.item_id
                        });
                    }

                    // Because matching is by pair only, a pair submitted twice that is not yet
                    // stored ends up twice in addedTags and is upserted twice.
                    var currentTags = existingTags.Where(ea => newTags.Any(na => na.audience_type == ea.audience_type && na.item_id == ea.item_id)).ToList();

                    var addedTags = newTags.Where(na => !existingTags.Any(ea => ea.audience_type == na.audience_type && ea.item_id == na.item_id)).ToList();

                    var removedTags = existingTags.Where(ea => !newTags.Any(na => na.audience_type == ea.audience_type && na.item_id == ea.item_id)).ToList();

                    // Make sure all current team members are current.
                    foreach (var current in currentTags)
                    {
                        // Audit fields take the person from CurrentProfile.LoginUser, while the
                        // personID parameter is passed separately to the repository call.
                        current.last_update = DateTime.Now;
                        current.last_user = CurrentProfile.LoginUser.person_id;

                        backgroundNotificationTargetAudienceRepo.UpsertBackgroundNotificationTargetAudience(current, personID, companyID);
                    }

                    // Add all of the new team members
                    foreach (var added in addedTags)
                    {
                        // New rows get their link to the notification and company here, since the
                        // copies made above carry neither.
                        added.background_notification_id = backgroundNotificationID;
                        added.company_id = companyID;

                        added.last_update = DateTime.Now;
                        added.last_user = CurrentProfile.LoginUser.person_id;
                        added.create_user = CurrentProfile.LoginUser.person_id;
                        added.create_date = DateTime.Now;

                        backgroundNotificationTargetAudienceRepo.UpsertBackgroundNotificationTargetAudience(added, personID, companyID);
                    }

                    // Remove old team members
                    foreach (var removed in removedTags)
                    {
                        // Deletion uses the stored row's id, which only rows read from the
                        // repository have.
                        backgroundNotificationTargetAudienceRepo.DeleteBackgroundNotificationTargetAudience(removed.id);
                    }
                }
                else
                {
                    // There aren't any tags for this job -- delete them all
                    foreach (var existing in existingTags)
                    {
                        // This branch runs only for a null list; an empty list reaches the same
                        // result through removedTags, because every stored row is then unmatched.
                        backgroundNotificationTargetAudienceRepo.DeleteBackgroundNotificationTargetAudience(existing.id);
                    }
                }
                // Re-reading gives the caller the rows as stored, including ids assigned to the
                // inserted rows.
                return backgroundNotificationTargetAudienceRepo.GetBackgroundNotificationTargetAudienceList(backgroundNotificationID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data::BackgroundNotificationTargetAudienceService::UpsertBackgroundNotificationTargetAudience", "Company ID: " + companyID + " | Background Notification ID: " + backgroundNotificationID);
                // Changes already made before the exception are not undone here, so the stored
                // audience can be partly updated when null comes back.
                return null;
            }
        }
    }
}
