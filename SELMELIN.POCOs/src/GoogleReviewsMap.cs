/*
 * Maps the GoogleReviews class onto google_place_reviews_view with eight same-named columns, none
 * marked Key, ReadOnly or OrderBy; like GoogleReviewsDetail, the map sits in the global namespace.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.GoogleReviews;


public class GoogleReviewsMap : EntityMap<GoogleReviews>
{
    public GoogleReviewsMap()
    {
        EntityName = "google_place_reviews_view";

        Map(f => f.image)
            .Column("image");

        Map(f => f.name)
            .Column("name");

        Map(f => f.review)
            .Column("review");

        Map(f => f.url)
            .Column("url");

        Map(f => f.language)
            .Column("language");

        Map(f => f.rating)
            .Column("rating");

        Map(f => f.time_description)
            .Column("time_description");

        Map(f => f.placeid)
            .Column("placeid");

        AutoMap();
    }
}
