/*
 * Loads, saves and deletes background notification records for a company through two repositories,
 * logging any exception and returning a fallback value (null or 0) instead of throwing.
 * GetBackgroundNotification enriches a stored record with a readable status label, its target
 * audience list and a start time converted from UTC into the caller's time zone. An id of zero or
 * less instead yields a blank record whose start_on is the current server time, ready to be filled
 * in and passed to UpsertBackgroundNotification. Constructors either build the repositories from a
 * connection string and provider or accept ones already built.
 */
namespace SELMELIN.Data.Services.MobileApp {
    #region using

    using SELMELIN.POCOs.MobileApp;
    using System;
    using SELMELIN.POCOs;
    using SELMELIN.Data.Repositories;
    using SynoTo.Data;
    using SELMELIN.POCOs.Helpers;
    using System.Web;
    using static SELMELIN.POCOs.Enums;
    using SELMELIN.Data.Repositories.Classes.MobileApp;

    #endregion using

    public class BackgroundNotificationService {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Only the four-argument constructor sets this, from the separate files connection string
        /// and provider; the other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private BackgroundNotificationRepository backgroundNotificationRepo { get; set; }

        private BackgroundNotificationTargetAudienceRepository backgroundNotificationTargetAudienceRepo { get; set; }

        #region Constructor

        public BackgroundNotificationService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            backgroundNotificationRepo = new BackgroundNotificationRepository(dbconnstr, dbprovider, "id");
            backgroundNotificationTargetAudienceRepo = new BackgroundNotificationTargetAudienceRepository(dbconnstr, dbprovider, "id");

            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public BackgroundNotificationService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            backgroundNotificationRepo = new BackgroundNotificationRepository(dbconnstr, dbprovider, "id");
            backgroundNotificationTargetAudienceRepo = new BackgroundNotificationTargetAudienceRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// With this constructor dbconnstr and dbprovider stay null, so everything depends on the
        /// injected repositories.
        /// </summary>
        public BackgroundNotificationService(BackgroundNotificationRepository backgroundNotificationRepo, BackgroundNotificationTargetAudienceRepository backgroundNotificationTargetAudienceRepo)
        {
            this.backgroundNotificationRepo = backgroundNotificationRepo;
            this.backgroundNotificationTargetAudienceRepo = backgroundNotificationTargetAudienceRepo;
        }

        #endregion Constructor

        /// <summary>
        /// Returns null, after logging, if any step throws; the id alone decides between loading an
        /// existing record and preparing a new one.
        /// </summary>
        public BackgroundNotificationDetail GetBackgroundNotification(int backgroundNotificationID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                BackgroundNotificationDetail item = new BackgroundNotificationDetail();

                // Zero or negative ids mean a new record, so nothing is read from the repository.
                if (backgroundNotificationID > 0)
                {
                    item = backgroundNotificationRepo.GetBackgroundNotificationDetail(backgroundNotificationID, companyID);

                    if (item != null)
                    {
                        // The stored integer status is cast to the enum, and ToString gives the
                        // member name, or the number as text when no member matches (for example
                        // 99 gives "99").
                        var status = (BackgroundNotificationStatus)item.status;
                        item.status_label = status.ToString();

                        // The audience list is read with the same notification and company ids, so
                        // the caller gets the record and its targets in one object.
                        item.notification_target_audience = backgroundNotificationTargetAudienceRepo.GetBackgroundNotificationTargetAudienceList(backgroundNotificationID, companyID);
                    }

                    if (item.start_on != null)
                    {
                        // start_on is treated as UTC and shifted into the zone named by
                        // loginInfo.timezonecode before it is returned.
                        item.start_on = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, item.start_on);
                    }
                }
                else
                {
                    // For a new record the default start is DateTime.Now, the server's local time,
                    // which is not passed through the time zone conversion.
                    item.start_on = DateTime.Now;
                }
                return item;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:BackgroundNotificationService:GetBackgroundNotification", "Background Notification ID: " + backgroundNotificationID);
                return null;
            }
        }

        /// <summary>
        /// Passes straight through to the repository; null after logging means the save failed.
        /// </summary>
        public BackgroundNotificationDetail UpsertBackgroundNotification(BackgroundNotificationDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                return backgroundNotificationRepo.UpsertBackgroundNotification(data, personID, companyID, loginInfo);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:BackgroundNotificationService:UpsertBackgroundNotification", "Company ID |" + companyID);
                return null; //returns empty because no other value hot to return
            }
        }

        /// <summary>
        /// Returns the repository's integer result, or 0 after logging if the delete throws.
        /// </summary>
        public int DeleteBackgroundNotification(int backgroundNotificationId)
        {
            try
            {
                return backgroundNotificationRepo.DeleteBackgroundNotification(backgroundNotificationId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:BackgroundNotificationService:DeleteBackgroundNotification", "Background Notification ID : " + backgroundNotificationId);

                return 0;
            }
        }
    }
}
