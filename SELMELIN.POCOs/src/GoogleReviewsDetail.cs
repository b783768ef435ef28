/*
 * Copies a Google place review from the GoogleReviews entity, which is read through
 * google_place_reviews_view, into a flat class in the global namespace.
 */
using SELMELIN.POCOs.GoogleReviews;

public class GoogleReviewsDetail
{
    public string image { get; set; }
    public string name { get; set; }
    public string review { get; set; }
    public string url { get; set; }
    public string language { get; set; }
    public int rating { get; set; }
    public string time_description { get; set; }
    public string placeid { get; set; }
    public GoogleReviewsDetail()
    { }
    /// <summary>
    /// Copies all eight properties by name; GoogleReviews names the class imported from the
    /// namespace of the same name, and a null argument throws.
    /// </summary>
    public GoogleReviewsDetail(GoogleReviews ReviewsModel)
    {
        this.image = ReviewsModel.image;
        this.name = ReviewsModel.name;
        this.review = ReviewsModel.review;
        this.url = ReviewsModel.url;
        this.language = ReviewsModel.language;
        this.rating = ReviewsModel.rating;
        this.time_description = ReviewsModel.time_description;
        this.placeid = ReviewsModel.placeid;
    }
}
