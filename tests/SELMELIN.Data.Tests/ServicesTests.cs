using System;
using System.Configuration;
using System.Linq;
using SELMELIN.Data.Services.GoogleReviews;
using SELMELIN.POCOs.GoogleReviews;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// Jobs whose entry classes are the services of part D, built as the web site builds them.
    /// </summary>
    public class ServicesTests
    {
        private static string Db { get { return ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString; } }
        private static string FilesDb { get { return ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString; } }

        // J44: a review stored for a place is listed among that place's reviews.
        [Fact]
        public void J44_StoredGoogleReviewIsListedForItsPlace()
        {
            var service = new GoogleReviewsService(Db, "Npgsql", FilesDb, "Npgsql");
            string place = "place-" + Guid.NewGuid();
            string name = "reviewer " + Guid.NewGuid();

            GoogleReviewsDetail saved = service.InsertReview(new GoogleReviewsDetail { name = name }, "img.png", name, "friendly staff", "http://maps/r1", "en", 4, "a week ago", place);
            var reviews = service.Reviews(place);

            Assert.NotNull(saved);
            var review = Assert.Single(reviews);
            Assert.Equal(name, review.name);
            Assert.Equal(4, review.rating);
            Assert.Equal("friendly staff", review.review);
        }
    }
}
