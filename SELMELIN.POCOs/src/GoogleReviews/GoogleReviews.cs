/*
 * Carries one review, either built empty or copied field by field from a GoogleReviewsDetail. It
 * implements IObjectWithState through the State property. Six properties carry ExcelReportColumn
 * attributes naming their report columns. time_description, placeid and State have none.
 */
using BTInfra.Data;
using SELMELIN.Utilities.Reporting;
namespace SELMELIN.POCOs.GoogleReviews
{
    public class GoogleReviews : IObjectWithState
    {
        /// <summary>
        /// All six report columns share position 0.
        /// </summary>
        [ExcelReportColumn(columnName = "Image", position = 0)]
        public string image { get; set; }

        [ExcelReportColumn(columnName = "Name", position = 0)]
        public string name { get; set; }
        [ExcelReportColumn(columnName = "Review", position = 0)]
        public string review { get; set; }
        [ExcelReportColumn(columnName = "URL", position = 0)]
        public string url { get; set; }
        [ExcelReportColumn(columnName = "Language", position = 0)]
        public string language { get; set; }
        [ExcelReportColumn(columnName = "Rating", position = 0)]
        public int rating { get; set; }
        public string time_description { get; set; }
        public string placeid { get; set; }

        public State State { get; set; }

        public GoogleReviews()
        {
        }
        /// <summary>
        /// Copies all eight data fields; State keeps its default. A null reviewDetail throws
        /// NullReferenceException at the first read.
        /// </summary>
        public GoogleReviews(GoogleReviewsDetail reviewDetail)
        {
            image = reviewDetail.image;
            name = reviewDetail.name;
            review = reviewDetail.review;
            url = reviewDetail.url;
            language = reviewDetail.language;
            rating = reviewDetail.rating;
            time_description = reviewDetail.time_description;
            placeid = reviewDetail.placeid;
        }
    }
}
