/*
 * Reads, saves and deletes notification batches for a company through NotificationBatchRepository.
 * GetNotificationBatch takes one of two paths. For a stored batch it loads the row and converts
 * its dates with the batch's timezone code, then adds a status label, push queue counts and the
 * target audience list. For a new batch it returns a blank detail pre-filled with defaults. The
 * other public methods pass straight to the repository. Each public method catches any exception,
 * logs it through ErrorHandler and returns null or 0 instead of throwing.
 */
using BTInfra.Data;
using log4net.Core;
using Newtonsoft.Json;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.PushNotification;
using SELMELIN.Utilities;
using System;

namespace SELMELIN.Data.Services.Magazine
{
    public class NotificationBatchService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor assigns this service, and no method shown here reads
        /// it.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private NotificationBatchRepository notificationBatchRepo { get; set; }
        private NotificationTargetAudienceRepository notificationTargetAudienceRepo { get; set; }
        private PushQueueRepository pushQueueRepo { get; set; }

        /// <summary>
        /// The three repositories share the first connection string and provider, while the
        /// notification service is built on the separate files connection pair.
        /// </summary>
        public NotificationBatchService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            notificationBatchRepo = new NotificationBatchRepository(dbconnstr, dbprovider, "id");
            notificationTargetAudienceRepo = new NotificationTargetAudienceRepository(dbconnstr, dbprovider, "id");
            pushQueueRepo = new PushQueueRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public NotificationBatchService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            notificationBatchRepo = new NotificationBatchRepository(dbconnstr, dbprovider, "id");
            notificationTargetAudienceRepo = new NotificationTargetAudienceRepository(dbconnstr, dbprovider, "id");
            pushQueueRepo = new PushQueueRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// When repositories are passed in directly, dbconnstr, dbprovider and notificationsSrv are
        /// left unset.
        /// </summary>
        public NotificationBatchService(NotificationBatchRepository notificationBatchRepo, NotificationTargetAudienceRepository notificationTargetAudienceRepo, PushQueueRepository pushQueueRepo)
        {
            this.notificationBatchRepo = notificationBatchRepo;
            this.notificationTargetAudienceRepo = notificationTargetAudienceRepo;
            this.pushQueueRepo = pushQueueRepo;
        }

        public NotificationBatchDetail GetNotificationBatch(int notificationBatchID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                NotificationBatchDetail result = new NotificationBatchDetail();

                // An ID of zero or below is treated as a request for a new, unsaved batch and goes
                // to the defaults branch.
                if (notificationBatchID > 0)
                {
                    // The lookup is scoped to the company, and the repository may return null; a
                    // null result is returned as is, with no enrichment.
                    result = notificationBatchRepo.GetNotificationBatchDetail(notificationBatchID, companyID);
                    if (result != null)
                    {
                        // The login's timezone code is used unless the batch was stored with a
                        // different timezone id. In that case the code for the batch's own zone is
                        // fetched, so a user in zone 3 viewing a batch in zone 5 sees times in
                        // zone 5.
                        var timezone = loginInfo.timezonecode;
                        if (loginInfo.timezone_id != result.timezone_id)
                        {
                            timezone = notificationBatchRepo.GetTimezoneCode(result.timezone_id);
                        }

                        // Each nullable date is converted only when it has a value, so missing
                        // dates stay null.
                        if (result.start_on.HasValue)
                        {
                            result.start_on = new POCOs.Helpers.TimeZoneConverter().ConvertTimeFromUtc(timezone, result.start_on);
                        }

                        if (result.end_on.HasValue)
                        {
                            result.end_on = new POCOs.Helpers.TimeZoneConverter().ConvertTimeFromUtc(timezone, result.end_on);
                        }

                        if (result.sending_time.HasValue)
                        {
                            result.sending_time = new POCOs.Helpers.TimeZoneConverter().ConvertTimeFromUtc(timezone, result.sending_time);
                        }

                        if (result.next_push_date.HasValue)
                        {
                            result.next_push_date = new POCOs.Helpers.TimeZoneConverter().ConvertTimeFromUtc(timezone, result.next_push_date);
                        }

                        // The stored integer status is cast to the enum and its name becomes the
                        // label; a number with no matching enum member yields its digits as the
                        // label.
                        var stat = (POCOs.Enums.MagNotificationBatchStatus)result.status;
                        result.status_label = stat.ToString();
                        // The audience, received and read counts are computed from the push queue
                        // by batch ID alone.
                        result.total_audience = pushQueueRepo.GetTotalAudience(notificationBatchID);
                        result.received = pushQueueRepo.GetTotalReceived(notificationBatchID);
                        result.read = pushQueueRepo.GetTotalRead(notificationBatchID);
                        result.notification_target_audience = notificationTargetAudienceRepo.GetNotificationTargetAudienceList(notificationBatchID, companyID);
                    }
                }
                else
                {
                    // A new batch gets the current server time for its start, sending time and
                    // end, plus the user's timezone id.
                    result.start_on = DateTime.Now;
                    result.sending_time = DateTime.Now;
                    result.end_on = DateTime.Now;
                    result.timezone_id = loginInfo.timezone_id;
                }
                return result;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:NotificationBatchService:GetNotificationBatch", "notificationBatchID: " + notificationBatchID);
                return null;
            }
        }

        public NotificationBatchDetail UpsertNotificationBatch(NotificationBatchDetail data, int personID, int companyID, LoginInfo logininfo)
        {
            try
            {
                // Insert-or-update logic and the returned detail come entirely from the
                // repository; on failure the caller receives null.
                return notificationBatchRepo.UpsertNotificationBatch(data, personID, companyID, logininfo);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:NotificationBatchService:UpsertNotificationBatch", "Company ID |" + companyID);
                return null;
            }
        }

        public int DeleteNotificationBatch(int notificationBatchId)
        {
            try
            {
                // The repository's integer result is passed back, and 0 is returned when an
                // exception occurs.
                return notificationBatchRepo.DeleteNotificationBatch(notificationBatchId);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:NotificationBatchService:DeleteNotificationBatch", "Notification Batch ID : " + notificationBatchId);
                return 0;
            }
        }

        public string GetTimezoneCodeByPersonId(int personID)
        {
            try
            {
                // The lookup by person is delegated; null is returned both when the repository
                // yields null and when it throws.
                return notificationBatchRepo.GetTimezoneCodeByPersonId(personID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:NotificationBatchService:GetTimezoneCodeByPersonId", "Person Id |" + personID);
                return null;
            }
        }
    }
}
