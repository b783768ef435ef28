using System;
using System.Configuration;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Services.CAT;
using SELMELIN.Data.Services.GoogleReviews;
using SELMELIN.POCOs.CAT;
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
        private static readonly Random rnd = new Random();
        private static int NewCompany() { lock (rnd) return rnd.Next(100000, int.MaxValue); }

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
    
        // J48: the question-library drop-down lists the company's active libraries and leaves out
        // deleted and inactive ones.
        [Fact]
        public void J48_LibraryDropDownListsOnlyActiveLibrariesOfTheCompany()
        {
            int company = NewCompany();
            var libraries = new QuestionLibraryRepository(Db, "Npgsql", "id");
            QuestionLibrary kept = libraries.Insert(new QuestionLibrary { title = "Safety", code = "L1", company_id = company, is_active_record = true, create_user = 3, last_user = 3 });
            libraries.Insert(new QuestionLibrary { title = "Old", code = "L2", company_id = company, is_active_record = true, is_deleted = true, create_user = 3, last_user = 3 });
            libraries.Insert(new QuestionLibrary { title = "Draft", code = "L3", company_id = company, is_active_record = false, create_user = 3, last_user = 3 });

            var list = new QuestionService(Db, "Npgsql", FilesDb, "Npgsql").GetLibraryList(company);

            var item = Assert.Single(list);
            Assert.Equal(kept.id, item.value);
            Assert.Equal("Safety", item.text);
        }
    }
}
