/*
 * Saves and reads a person's favourite POIs through UserFavouritePOIRepository.
 * UpsertUserFavouritePOI walks the submitted list and looks up the person's non-deleted favourite
 * row for each POI. It then inserts a new row, updates the existing one including its deleted
 * flag, or skips removing a row that does not exist. Reads go straight to the repository.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.Marketplacenew;
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.POCOs.Profile;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class UserFavouritePOIService
    {
        #region Called by Web API
        /// <summary>
        /// Main constructor, called by Web API project
        /// </summary>
        /// <param name="dbConnString"></param>
        /// <param name="DbProvider"></param>
        /// <param name="dbConnStringFiles"></param>
        /// <param name="dbProviderFiles"></param>
        ///

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private UserFavouritePOIRepository userFavPOIRepo { get; set; }


        public UserFavouritePOIService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            userFavPOIRepo = new UserFavouritePOIRepository(dbconnstr, dbprovider, "id");
        }
        #endregion

        #region not used yet
        public UserFavouritePOIService(string dbConnString, string dbProvider)
        {

            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            userFavPOIRepo = new UserFavouritePOIRepository(dbconnstr, dbprovider, "id");
        }
        #endregion

        /// <summary>
        /// Constructor for Mocking
        /// </summary>
        /// <param name="userFavPOIRepo"></param>
        public UserFavouritePOIService(UserFavouritePOIRepository userFavPOIRepo)
        {
            // Uses the given repository as is; the connection fields and notificationsSrv stay
            // null.
            this.userFavPOIRepo = userFavPOIRepo;
        }

        #region Methods
        public UserFavouritePOIDetail UpsertUserFavouritePOI(List<FavouritePharmacyVM> userData,int personID, int companyID)
        {
            try
            {
                UserFavouritePOIDetail favouritePoi = new UserFavouritePOIDetail();
                foreach (var item1 in userData)
                {
                    // Entries with id 0 are ignored and leave favouritePoi as it was.
                    if (item1.id != 0)
                    {
                        // Only non-deleted rows count as existing, so a POI that is favourited,
                        // removed and added again gets a new row rather than reviving the old one.
                        var data = userFavPOIRepo.GetData("is_deleted = false AND person_id = " + personID + " AND poi_id = " + item1.id, null).FirstOrDefault();
                        favouritePoi = new UserFavouritePOIDetail();
                        if (data == null)
                        {
                            if (item1.is_deleted != true)
                            {
                                favouritePoi.poi_id = item1.id;
                                favouritePoi.order_no = item1.order_no;
                                favouritePoi.person_id = personID;
                            }
                            else
                            {
                                // Removing a POI that has no live favourite row writes nothing.
                                continue;
                            }
                        }
                        else
                        {
                            // Reusing data.id makes the upsert update that row, and the request's
                            // is_deleted can mark it removed.
                            favouritePoi.id = data.id;
                            favouritePoi.poi_id = item1.id;
                            favouritePoi.order_no = item1.order_no;
                            favouritePoi.person_id = personID;
                            favouritePoi.is_deleted = item1.is_deleted;
                        }
                        userFavPOIRepo.UpsertUserFavouritePOI(favouritePoi, personID, companyID);
                    }
                }
                // Returns the object built for the last entry that reached the lookup, empty if
                // that entry was a skipped removal. An empty list gives a new empty object, and
                // exceptions give null.
                return favouritePoi;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:UserFavouritePOIService:UpsertUserFavouritePOI", "Company ID |" + companyID);
                return null;
            }
        }

        public List<FavouritePharmacyVM> GetUserFavouritePOI(int personID, int companyID)
        {
            return userFavPOIRepo.GetUserFavouritePOI(personID,companyID);
        }
        #endregion
    }
}
