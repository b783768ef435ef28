/*
 * Stores and reads Google review rows in the google_reviews table. InsertEvent copies the passed
 * review fields onto a detail object, converts it to GoogleReviews and inserts it through the base
 * repository. GetGooglePlaceReviews fetches one stored review for a place id. Updating and
 * deleting are not supported: those SQL properties throw NotSupportedException.
 */
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.GoogleReviews;
using System;
using System.Linq;


namespace SELMELIN.Data.Repositories.Classes.GoogleReview
{
    public class GoogleReviewsRepository : DapperRepository<GoogleReviews>
    {
        public GoogleReviewsRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public GoogleReviewsRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        /// <summary>
        /// time_description is written by insertSql but is not selected here, so rows loaded
        /// through this query carry no time text.
        /// </summary>
        public override string selectSql { get { return "select image,name,review,url,language,rating,placeid FROM google_reviews {where};"; } }
        public override string countSql { get { return "select count(name) FROM google_reviews {where};"; } }
        public override string insertSql
        {
            get
            {
                return "INSERT INTO google_reviews(image,name,review,url,language,rating,time_description,placeid)" +
						"VALUES (:image,:name,:review,:url,:language,:rating,:time_description,:placeid)"+
                        "RETURNING image,name,review,url,language,rating,time_description,placeid;";
            }
        }
        public override string updateSql { get { throw new NotSupportedException(); } }
        public override string deleteSql { get {  throw new NotSupportedException(); } }

        public GoogleReviewsDetail InsertEvent(GoogleReviewsDetail data,string image, string name, string review, string url, string language, int rating, string time, string PlaceID)
        {
            GoogleReviews returnResult = new GoogleReviews();
            // The check uses the name already on data, not the name argument. When data.name
            // equals the empty string, no insert happens and the result wraps a new, empty
            // GoogleReviews.
            if (data.name != "")
            {
                data.image = image;
                data.name = name;
                data.review = review;
                data.url = url;
                data.language = language;
                // Convert.ToInt16 throws OverflowException for a rating outside -32768 to 32767.
                data.rating =  Convert.ToInt16(rating);
                data.time_description = time;
                data.placeid = PlaceID;
                returnResult = new GoogleReviews(data);
                returnResult = base.Insert(returnResult);
            }
            return new GoogleReviewsDetail(returnResult);
        }
        public GoogleReviews GetGooglePlaceReviews(string placeid)
        {
            // Single quotes are doubled so the place id stays inside the SQL string literal, and a
            // null id becomes an empty one. The method returns the first matching row, or null if
            // there is none.
            string sql = string.Format("select image,name,review,url,language,rating,placeid FROM google_reviews where placeid = '{0}'",
                placeid == null ? string.Empty : placeid.Replace("'", "''"));
            
            return QueryContext<GoogleReviews>(sql).FirstOrDefault();
        }
       
    }
}
