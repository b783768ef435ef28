/*
 * Saves point of interest admin records and looks up the point of interest id tied to a person,
 * both through MobileAppPOIAdminRepository. Each call logs any exception and returns a fallback
 * value (null or 0) instead of throwing.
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

    public class MobileAppPOIAdminService {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Only the four-argument constructor sets this; the other constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private MobileAppPOIAdminRepository mobileAppPOIAdminRepo { get; set; }

        #region Constructor

        public MobileAppPOIAdminService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            mobileAppPOIAdminRepo = new MobileAppPOIAdminRepository(dbconnstr, dbprovider, "id");

            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MobileAppPOIAdminService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            mobileAppPOIAdminRepo = new MobileAppPOIAdminRepository(dbconnstr, dbprovider, "id");
        }

        public MobileAppPOIAdminService(MobileAppPOIAdminRepository mobileAppPOIAdminRepo)
        {
            this.mobileAppPOIAdminRepo = mobileAppPOIAdminRepo;
        }

        #endregion Constructor

        /// <summary>
        /// Passes the record, person and company straight to the repository; null after logging
        /// means the save failed.
        /// </summary>
        public MobileAppPOIAdminDetail UpsertMobileAppPOIAdmin(MobileAppPOIAdminDetail data, int personID, int companyID)
        {
            try
            {
                return mobileAppPOIAdminRepo.UpsertMobileAppPOIAdmin(data,personID,companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MobileAppPOIAdminService:UpsertMobileAppPOIAdmin", "Company ID |" + companyID);
                return null; //returns empty because no other value hot to return
            }
        }

        /// <summary>
        /// Returns mobile_app_poi_id from the record the repository finds for the person. 0 comes
        /// back both when no record exists and when the lookup throws, so callers should treat 0 as
        /// no point of interest.
        /// </summary>
        public int GetAdminPOIId( int personID)
        {
            try
            {
                var poiAdmin = mobileAppPOIAdminRepo.GetAdminPOIId( personID);
                if (poiAdmin != null)
                    return poiAdmin.mobile_app_poi_id;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MobileAppPOIAdminService:GetAdminPOIId", "Person ID |" + personID);
                return 0; //returns empty because no other value hot to return
            }
        }
    }
}
