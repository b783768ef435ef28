/*
 * Reads and stores Google place reviews through a GoogleReviewsRepository keyed on "id". The
 * repository is either built from a connection string and provider or supplied ready-made. Listing
 * reviews builds a where clause from the place id. Listing and inserting reviews log exceptions
 * and return null, while fetching one place's reviews passes exceptions through.
 */
namespace SELMELIN.Data.Services.GoogleReviews
{
    #region using

    using Dapper;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Sql;
    using System.Linq;
    using Repositories.Classes.GoogleReview;
    using SELMELIN.POCOs.GoogleReviews;
    using Npgsql;
    using SELMELIN.Data.Data_Helpers;
    using System.Dynamic;
    using System.Net.Mail;
    using System.Web;
    using System.Web.Security;
    using Microsoft.AspNet.Identity.EntityFramework;

    #endregion using

    /// <summary>
    /// The Google Reviews Service
    /// </summary>
    public class GoogleReviewsService
    {
        #region [services]

        /// <summary>
        /// To get DB connection string,
        /// </summary>
        private string dbconnstr { get; set; }
        /// <summary>
        /// To get DB provider,
        /// </summary>
        private string dbprovider { get; set; }

        /// <summary>
        /// repository.
        /// </summary>
        private GoogleReviewsRepository googleReviewRepo { get; set; }

        #endregion [services]

        #region [constructor]
        /// <summary>
        /// Constructor with essential parameters
        /// </summary>
        /// <param name="dbConnString"></param>
        /// <param name="DbProvider"></param>
        /// <param name="dbConnStringFiles"></param>
        /// <param name="dbProviderFiles"></param>
        public GoogleReviewsService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            // The file-store parameters are accepted but not stored or used by this service.
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.googleReviewRepo = new GoogleReviewsRepository(dbconnstr, dbprovider, "id");
        }

        public GoogleReviewsService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;

            this.googleReviewRepo = new GoogleReviewsRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Only the repository is kept; the connection fields stay unset, and no method here reads
        /// them.
        /// </summary>
        public GoogleReviewsService(GoogleReviewsRepository googleReviewRepo)
        {
            this.googleReviewRepo = googleReviewRepo;
        }
        #endregion [constructor]



        public List<global::SELMELIN.POCOs.GoogleReviews.GoogleReviews> Reviews(string PlaceID)
        {
            try
            {
                // The place id is embedded in the where-clause text with each single quote
                // doubled, so ab'c becomes 'ab''c' and stays inside the literal. A null PlaceID
                // becomes an empty literal, and a null from GetData gives a null list.
                return googleReviewRepo.GetData("placeid = '" + PlaceID?.Replace("'", "''") + "' ")?.ToList();

            }
            catch (Exception exc)
            {
                // Any exception is logged and turned into a null return, so callers must handle
                // null as well as an empty list.
                ErrorHandler.ErrorLog(exc.Message, "SELMELIN.Data.Services:GoogleReviewsService:GetReviewData", "");
                return null;
            }
        }

        public global::SELMELIN.POCOs.GoogleReviews.GoogleReviews GetReviews(string PlaceID)
        {
            // This method has no try/catch, so repository exceptions reach the caller, unlike
            // Reviews and InsertReview.
            return googleReviewRepo.GetGooglePlaceReviews(PlaceID);
        }
        public GoogleReviewsDetail InsertReview(GoogleReviewsDetail data,string image ,string name ,string review ,string url , string language ,int rating , string time , string PlaceID )
        {
                try
                {
                   // data and each review field are passed separately to the repository's
                   // InsertEvent together with the place id. The inserted record comes back, or
                   // null after a logged failure.
                   return googleReviewRepo.InsertEvent(data, image, name, review, url, language, rating, time, PlaceID);                 
                }
                catch (Exception exc)
                {
                    ErrorHandler.ErrorLog(exc.Message, "Data:MagEventService:UpsertMagEvent", "");
                    return null;
                }
            }
        }
}
