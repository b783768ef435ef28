/*
 * Integration tests that drive the magazine services, repositories and grid searches against a
 * live PostgreSQL database, named by the PgSqlServices connection string, with FilesDb passed
 * along to the services that handle attachments. Each test draws random company and person ids
 * from NewId, which makes collisions with other tests' rows and with earlier runs unlikely. State
 * is built either through the services themselves or by raw SQL through Row, RegisteredMember,
 * NewRole and NewMember. Results are checked through the services' read methods; where a call
 * returns an anonymous object, Field reads its properties by name. Rows are left in place after
 * each test, so each test relies on its fresh ids rather than on an empty database.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Binarytree.Data.Extenders;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services.Magazine;
using SELMELIN.Data.Services.Magazine.Event;
using SELMELIN.Data.Services.Magazine.Products;
using SELMELIN.Data.Services.Magazine.ReadArticle;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Magazine.ArticleReadmodel;
using SELMELIN.POCOs.Magazine.Events;
using SELMELIN.POCOs.Magazine.Products;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// The magazine: articles, events, the product catalogue and member groups, through
    /// the services as the web site builds them.
    /// </summary>
    public class MagazineTests
    {
        /// <summary>
        /// Read from the application configuration on every access, not cached. If the
        /// PgSqlServices entry is missing, the indexer gives null and reading ConnectionString
        /// throws a NullReferenceException. Every helper and service below is built on this string.
        /// </summary>
        private static string Db { get { return ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString; } }
        /// <summary>
        /// Second connection string, handed to the services that take attachments alongside Db; the
        /// code here only passes it on and never opens it directly.
        /// </summary>
        private static string FilesDb { get { return ConfigurationManager.ConnectionStrings["FilesDb"].ConnectionString; } }
        /// <summary>
        /// One generator shared by every test, so NewId guards it with a lock, because Random is
        /// not thread-safe.
        /// </summary>
        private static readonly Random rnd = new Random();
        /// <summary>
        /// Draws from 100000 up to int.MaxValue - 1, because the upper bound of Next is exclusive,
        /// so company + 1, which several tests use as a second company, still fits in an int. A
        /// repeat between runs is unlikely but not excluded.
        /// </summary>
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }
        /// <summary>
        /// Every caller except the Athens tests sees times in UTC through this login; the person
        /// and company ids match the ones the service call also receives as separate arguments.
        /// </summary>
        private static LoginInfo Login(int person, int company) { return new LoginInfo { person_id = person, company = company, timezonecode = "UTC" }; }

        /// <summary>
        /// Reads a property of an anonymous result by reflection; a wrong name makes GetProperty
        /// return null and GetValue then throws. The value comes back boxed, so Assert.Equal(1,
        /// Field(...)) passes only if the property is an int, not a long or a string holding 1.
        /// </summary>
        private static object Field(object anonymous, string name) { return anonymous.GetType().GetProperty(name).GetValue(anonymous); }

        // A row put straight into a base table; the first column it returns.
        private static int Row(string sql, params object[] values)
        {
            // A new connection per call, with no transaction, so each statement commits on its own
            // and its rows are visible at once to the services, which open their own connections.
            using (var cn = new NpgsqlConnection(Db))
            {
                cn.Open();
                var cmd = new NpgsqlCommand(sql, cn);
                // The i-th value after the SQL binds to @p{i}, so the first value fills @p0, the
                // second @p1, and so on.
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("p" + i, values[i]);
                // The statement must yield a non-null int4 in its first column. This is why every
                // insert ends in returning, and why count(*), a bigint, is cast with ::int where
                // it is used. An insert from an empty generate_series returns no row and would
                // fail this cast on null.
                return (int)cmd.ExecuteScalar();
            }
        }

        // A person of the company, registered at the date given.
        private static int RegisteredMember(int company, DateTime registered)
        {
            // The username is m followed by a Guid's 32 hex digits, so every call makes a distinct
            // username. create_date takes the given time, which lets tests place members before or
            // after a segment rule's date.
            int person = Row("insert into person(first_name, last_name, username, create_date) values ('Ann', 'Lee', @p0, @p1) returning person_id", "m" + Guid.NewGuid().ToString("N"), registered);
            // Links the person to the company; the id returned is the person's, read back from the
            // link row.
            return Row("insert into company_people(company_id, person_id) values (@p0, @p1) returning person_id", company, person);
        }

        // A company role with the person in it, as the role administration stores them.
        private static int NewRole(int company, int person, string code)
        {
            using (var cn = new NpgsqlConnection(Db))
            {
                cn.Open();
                // Code and description get the same value, and the role is created active.
                var cmd = new NpgsqlCommand("insert into company_role(company_id, code, description, active) values (@c, @code, @code, true) returning role_id", cn);
                cmd.Parameters.AddWithValue("c", company);
                cmd.Parameters.AddWithValue("code", code);
                int role = (int)cmd.ExecuteScalar();
                // A person id of 0 leaves the role without anyone in it;
                // FieldHiddenFromThePersonsRoleIsLeftOut uses this for the OFFICE role.
                if (person > 0)
                {
                    // The same open connection writes the membership row that ties person, company
                    // and role together.
                    cmd = new NpgsqlCommand("insert into person_company_role(person_id, company_id, role_id) values (@p, @c, @r)", cn);
                    cmd.Parameters.AddWithValue("p", person);
                    cmd.Parameters.AddWithValue("c", company);
                    cmd.Parameters.AddWithValue("r", role);
                    cmd.ExecuteNonQuery();
                }
                // The role id is returned whether or not a person was added.
                return role;
            }
        }

        // A person among the company's people, registered now, with the given number of article comments.
        private static int NewMember(int company, string username, int comments)
        {
            using (var cn = new NpgsqlConnection(Db))
            {
                cn.Open();
                // All three inserts run in one statement: PostgreSQL executes every data-modifying
                // WITH clause, even though the final select reads only p. generate_series(1, @n)
                // makes one comment row per number, so n = 2 gives two comments, and n = 0 gives
                // none while the person is still created and returned.
                var cmd = new NpgsqlCommand("with p as (insert into person(first_name, last_name, username, create_date) values ('Ann', 'Lee', @u, now()) returning person_id),"
                    + " cp as (insert into company_people(person_id, company_id, create_date) select person_id, @c, now() from p),"
                    + " ac as (insert into mag_article_comment(description, create_user, company_id, is_deleted) select 'Nice', person_id, @c, false from p, generate_series(1, @n))"
                    + " select person_id from p", cn);
                cmd.Parameters.AddWithValue("u", username);
                cmd.Parameters.AddWithValue("c", company);
                cmd.Parameters.AddWithValue("n", comments);
                // The scalar is the new person's id from p; the comments carry only the creator
                // and the company, with no article id.
                return (int)cmd.ExecuteScalar();
            }
        }

        // A published article saved into a new category is listed under that category and
        // reads back with its category's description.
        [Fact]
        public void PublishedArticleIsListedUnderItsCategory()
        {
            // Fresh random ids keep this company apart from rows written by other tests.
            int company = NewId(), person = NewId();
            var categories = new ArticleCategoryService(Db, "Npgsql", FilesDb, "Npgsql");
            var articles = new ArticleService(Db, "Npgsql", FilesDb, "Npgsql");

            // Appending the company id makes the description unique to this run, so the read-back
            // at the end cannot match a category from another run.
            ArticleCategoryDetail category = categories.UpsertCategory(new ArticleCategoryDetail { description = "Skin care " + company, status = (int)Enums.ArticleCategoryStatus.Published, active = true }, person, company, Login(person, company));
            ArticleDetail saved = articles.UpsertArticle(new ArticleDetail { title = "Summer routine", category_id = category.id, status = (int)Enums.ArticleStatus.Published, active = true }, person, company, Login(person, company));
            // A draft in the same category; the single result asserted below shows that drafts are
            // kept out of the category listing.
            articles.UpsertArticle(new ArticleDetail { title = "Still a draft", category_id = category.id, status = (int)Enums.ArticleStatus.Draft, active = true }, person, company, Login(person, company));

            Assert.NotNull(saved);
            // Assert.Single fails unless exactly one article is listed, and hands that one back.
            var listed = Assert.Single(articles.GetArticlesByCategory(company, category.id, false));
            Assert.Equal("Summer routine", listed.title);
            // The saved article carries only category_id, so category_description on the read-back
            // must come from the category saved above.
            ArticleDetail read = articles.GetArticle(saved.id, company, Login(person, company));
            Assert.Equal("Skin care " + company, read.category_description);
        }
        // A category repository built on a shared context loads the top-level categories with
        // their articles and widget settings.
        [Fact]
        public void CategoryRepositoryOnASharedContextLoadsArticlesAndWidgets()
        {
            int company = NewId(), person = NewId();
            // The widget setting is inserted straight into its table, since the category refers to
            // it only by widget_id.
            int widget = Row("insert into sys_mag_widget_setting(title, company_id, is_deleted) values ('Banner', @p0, false) returning id", company);
            ArticleCategoryDetail category = new ArticleCategoryService(Db, "Npgsql", FilesDb, "Npgsql").UpsertCategory(new ArticleCategoryDetail { description = "Hair", status = (int)Enums.ArticleCategoryStatus.Published, active = true, widget_id = widget }, person, company, Login(person, company));
            new ArticleService(Db, "Npgsql", FilesDb, "Npgsql").UpsertArticle(new ArticleDetail { title = "Curls", category_id = category.id, status = (int)Enums.ArticleStatus.Published, active = true }, person, company, Login(person, company));
            // The repository is built on its own DapperContext over the same database, not reached
            // through the category service.
            var repo = new SELMELIN.Data.Repositories.Classes.Magazine.ArticleCategoryRepository(new SynoTo.Data.Dapper.DapperContext(Db, "Npgsql"), "id");

            // This fresh company has one published top-level category, so Single both checks the
            // count and yields the node whose articles and widget are checked.
            ArticleCategoryNodeDTO node = Assert.Single(repo.getTopLevelCategories(company, (int)Enums.ArticleCategoryStatus.Published, false, false).categories);

            Assert.Equal("Curls", Assert.Single(node.articles).title);
            Assert.Equal("Banner", node.widgetSetting.title);
        }
        // An article category's image marked deleted, or deleted through the service, is no
        // longer served for the category.
        [Fact]
        public void DeletedArticleCategoryImageIsNoLongerServed()
        {
            int company = NewId(), person = NewId();
            var categories = new ArticleCategoryService(Db, "Npgsql", FilesDb, "Npgsql");
            int category = categories.UpsertCategory(new ArticleCategoryDetail { description = "Hair", active = true }, person, company, Login(person, company)).id;
            // Each call uploads a new three-byte attachment as pending, links it to the category
            // and returns the attachment id. It is called twice, once for each way of deleting.
            Func<int> upload = () => { int id = categories.InsertPendingCategoryAttachment(new CategoryAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = company }, person, company).id; categories.UpdateCategoryIdInCategoryAttachment(category, id); return id; };

            // The first image is marked deleted in the table directly, bypassing the service.
            Row("update mag_category_attachment set is_deleted = true where id = @p0 returning id", upload());
            // An empty string, not null, is the expected answer when the category has no live
            // image.
            Assert.Equal("", categories.GetCategoryImageByCategoryId(category));
            // The stream-returning lookup must not give a MemoryStream; this check also passes if
            // it returns null.
            Assert.False(categories.GetCategoryImage(category) is System.IO.MemoryStream);
            // The second image is deleted through the service, which reports true, and again no
            // image is served.
            Assert.True(categories.DeleteCategoryAttachment(upload(), person, company));
            Assert.Equal("", categories.GetCategoryImageByCategoryId(category));
        }
        // An article's list image comes back as a data URI in its category's list and among the
        // member's favourite articles.
        [Fact]
        public void ArticleListImageComesBackInItsCategoryAndAmongFavourites()
        {
            int company = NewId(), person = NewId();
            var articles = new ArticleService(Db, "Npgsql", FilesDb, "Npgsql");
            ArticleCategoryDetail category = new ArticleCategoryService(Db, "Npgsql", FilesDb, "Npgsql").UpsertCategory(new ArticleCategoryDetail { description = "Nails " + company, status = (int)Enums.ArticleCategoryStatus.Published, active = true }, person, company, Login(person, company));
            ArticleDetail article = articles.UpsertArticle(new ArticleDetail { title = "Gloss", category_id = category.id, status = (int)Enums.ArticleStatus.Published, active = true }, person, company, Login(person, company));
            // The flag marks the attachment as the list image; the same type is passed again when
            // the attachment is linked to the article.
            ArticleAttachment image = articles.InsertPendingArticleAttachment(new ArticleAttachment { file_data = new byte[] { 1, 2, 3 }, file_name = "gloss.png", file_extension = "png", company_id = company, flag = (int)Enums.ArticleImageType.List }, person, company);
            articles.UpdateArticleIdInArticleAttachment(article.id, image.id, (int)Enums.ArticleImageType.List);
            // Marking the article as a favourite puts it in GetFavouriteArticle for this person.
            new ArticlePersonFavoriteService(Db, "Npgsql").UpsertArticlePersonFavorite(new ArticlePersonFavoriteDetail { person_id = person, article_id = article.id }, person, company);

            // The bytes 1, 2, 3 are 24 bits that split into the six-bit groups 0, 16, 8 and 3,
            // which Base64 writes as AQID. With true as the third argument, the listing is
            // expected to carry the image as a PNG data URI.
            Assert.Equal("data:image/png;base64,AQID", Assert.Single(articles.GetArticlesByCategory(company, category.id, true)).image);
            Assert.Equal("data:image/png;base64,AQID", Assert.Single(articles.GetFavouriteArticle(person, company)).image);
        }
        // An article asked for by its id comes back alone, not with the company's other
        // published articles.
        [Fact]
        public void ArticleAskedForByItsIdComesBackAlone()
        {
            // The category id is random and has no category row; the two articles only need to
            // share it.
            int company = NewId(), person = NewId(), category = NewId();
            var articles = new ArticleService(Db, "Npgsql", FilesDb, "Npgsql");
            ArticleDetail wanted = articles.UpsertArticle(new ArticleDetail { title = "Wanted", category_id = category, status = (int)Enums.ArticleStatus.Published, active = true }, person, company, Login(person, company));
            articles.UpsertArticle(new ArticleDetail { title = "Other", category_id = category, status = (int)Enums.ArticleStatus.Published, active = true }, person, company, Login(person, company));

            // Asked for by the wanted id, GetArticles is expected to return just that article,
            // although Other is published in the same company and category.
            Assert.Equal("Wanted", Assert.Single(articles.GetArticles(company, wanted.id)).title);
        }
        // An article's tags saved again as an empty list are all removed.
        [Fact]
        public void EmptyTagListRemovesAllTagsOfAnArticle()
        {
            int company = NewId(), person = NewId(), article = NewId();
            // The tag exists only as a table row for this company and is referred to by its id.
            int tag = Row("insert into mag_tag(description, company_id) values ('Curls', @p0) returning id", company);
            var tags = new ArticleTagService(Db, "Npgsql", FilesDb, "Npgsql");
            // WebRequest.SignIn is called with the person and company before saving, as in the
            // suggestions test.
            WebRequest.SignIn(person, company);
            // Tag ids go in as a string, and the titles of the saved tags come back, here just
            // Curls.
            Assert.Equal(new[] { "Curls" }, tags.SaveArticleTags(tag.ToString(), article, person, company));

            // An empty string of ids is expected to leave the article with no tags, returning an
            // empty list.
            Assert.Empty(tags.SaveArticleTags("", article, person, company));
        }
        // An article's suggestions saved again as an empty list are all removed.
        [Fact]
        public void EmptySuggestionListRemovesAllSuggestionsOfAnArticle()
        {
            int company = NewId(), person = NewId(), category = NewId();
            var articles = new ArticleService(Db, "Npgsql", FilesDb, "Npgsql");
            var suggestions = new ArticleSuggestedService(Db, "Npgsql", FilesDb, "Npgsql");
            // Saves a published article in the random category under the given title and returns
            // its id.
            Func<string, int> save = title => articles.UpsertArticle(new ArticleDetail { title = title, category_id = category, status = (int)Enums.ArticleStatus.Published, active = true }, person, company, Login(person, company)).id;
            int article = save("Curls"), suggested = save("Waves");
            WebRequest.SignIn(person, company);
            // The suggested article's id goes in as a string, and its title comes back.
            Assert.Equal(new[] { "Waves" }, suggestions.SaveArticleSuggestions(suggested.ToString(), article, person, company));

            // Saving an empty string is expected to remove the suggestion added just above.
            Assert.Empty(suggestions.SaveArticleSuggestions("", article, person, company));
        }
        // Comments on an article come back with their replies and the article's title, a
        // member's favourite article is listed for that member with its reward's title (a deleted
        // one is not), and a search category is renamed.
        [Fact]
        public void CommentsAndFavouritesReadBackAndSearchCategoryRenamed()
        {
            int company = NewId(), person = NewId(), other = NewId();
            var articles = new ArticleService(Db, "Npgsql", FilesDb, "Npgsql");
            var comments = new ArticleCommentService(Db, "Npgsql", FilesDb, "Npgsql");
            ArticleCategoryDetail category = new ArticleCategoryService(Db, "Npgsql", FilesDb, "Npgsql").UpsertCategory(new ArticleCategoryDetail { description = "Hair " + company, status = (int)Enums.ArticleCategoryStatus.Published, active = true }, person, company, Login(person, company));
            // The reward type is a raw row; the article refers to it by Reward_type_id so that the
            // favourite can show its title.
            int stars = Row("insert into mywallet_reward_type_header(title, company_id, is_deleted) values ('Stars', @p0, false) returning id", company);
            ArticleDetail article = articles.UpsertArticle(new ArticleDetail { title = "Curls", category_id = category.id, status = (int)Enums.ArticleStatus.Published, active = true, Reward_type_id = stars, reward_for_shearing = 5 }, person, company, Login(person, company));
            // A second article that is later deleted, to show that a deleted favourite is not
            // listed.
            ArticleDetail gone = articles.UpsertArticle(new ArticleDetail { title = "Gone", category_id = category.id, status = (int)Enums.ArticleStatus.Published, active = true }, person, company, Login(person, company));

            ArticleCommentDetail first = comments.UpsertArticleComment(new ArticleCommentDetail { article_id = article.id, description = "Lovely", display_name = "Ann", rating = 4 }, person, company);
            // A reply: parent_id points at the first comment, and another person writes it.
            comments.UpsertArticleComment(new ArticleCommentDetail { article_id = article.id, description = "Thanks", display_name = "Editor", parent_id = first.id, rating = 4 }, other, company);
            new ArticlePersonFavoriteService(Db, "Npgsql").UpsertArticlePersonFavorite(new ArticlePersonFavoriteDetail { person_id = person, article_id = article.id }, person, company);
            new ArticlePersonFavoriteService(Db, "Npgsql").UpsertArticlePersonFavorite(new ArticlePersonFavoriteDetail { person_id = person, article_id = gone.id }, person, company);
            // The object from the first save carries its id, so upserting it with is_deleted set
            // updates that article rather than adding a new one.
            gone.is_deleted = true;
            articles.UpsertArticle(gone, person, company, Login(person, company));
            var searchCategories = new SearchCategoryService(Db, "Npgsql");
            SearchCategoryDetail searchCategory = searchCategories.UpsertSearchCategory(new SearchCategoryDetail { description = "Hair", active = true }, person, company);
            // Only the local object is renamed here; the rename is saved in the last assertion,
            // whose return value is what gets checked.
            searchCategory.description = "Hair care";

            // One thread is expected, the top comment, with the reply nested under it rather than
            // listed beside it.
            var thread = Assert.Single(comments.GetArticleComments(article.id, person, company).comments);
            Assert.Equal("Lovely", thread.description);
            Assert.Equal("Thanks", Assert.Single(thread.replies).description);
            // The search listing for the article gives one node with the article's title and the
            // author's display name, and the reply as its only child.
            var node = Assert.Single(comments.GetAll(new ArticleCommentSearch { articleId = article.id }, company).nodes);
            Assert.Equal("Curls", node.article_name);
            Assert.Equal("Ann", node.display_name);
            Assert.Single(node.children);
            // Only the live favourite remains, and it carries the category description and the
            // reward type's title.
            ArticleDetail favourite = Assert.Single(articles.GetFavouriteArticle(person, company));
            Assert.Equal("Hair " + company, favourite.category_description);
            Assert.Equal("Stars", favourite.reward_title);
            // The other person marked no favourite, so their list is empty.
            Assert.Empty(articles.GetFavouriteArticle(other, company));
            Assert.Equal("Hair care", searchCategories.UpsertSearchCategory(searchCategory, person, company).description);
        }

        // A member reading an article again, with the id the first read gave back, gets that
        // id back and is counted once.
        [Fact]
        public void ArticleReadAgainByTheSameMemberIsCountedOnce()
        {
            int company = NewId(), person = NewId(), article = NewId();
            var reads = new ReadArticleServices(Db, "Npgsql");

            // With no id, the first read creates a read record and hands back its id.
            ReadArticleDto first = reads.UpsertArticleread(new ReadArticleDto { article_id = article }, person, company);
            // Passing that id back for the same person and article is expected to return the same
            // record and not count a second read.
            ReadArticleDto again = reads.UpsertArticleread(new ReadArticleDto { id = first.id, article_id = article }, person, company);
            // A read by another random person adds one more. One record for the first person plus
            // one for this person gives the count of 2 checked below.
            reads.UpsertArticleread(new ReadArticleDto { article_id = article }, NewId(), company);

            Assert.NotNull(again);
            Assert.Equal(first.id, again.id);
            Assert.Equal(2, reads.Readcount(article));
        }

        // An article put in a search category is listed there by its title, as an article.
        [Fact]
        public void SearchCategoryListsItsArticleByTitleAndType()
        {
            int company = NewId(), person = NewId();
            ArticleCategoryDetail category = new ArticleCategoryService(Db, "Npgsql", FilesDb, "Npgsql").UpsertCategory(new ArticleCategoryDetail { description = "Hair", active = true }, person, company, Login(person, company));
            ArticleDetail article = new ArticleService(Db, "Npgsql", FilesDb, "Npgsql").UpsertArticle(new ArticleDetail { title = "Curls", category_id = category.id, status = (int)Enums.ArticleStatus.Published, active = true }, person, company, Login(person, company));
            SearchCategoryDetail searchCategory = new SearchCategoryService(Db, "Npgsql").UpsertSearchCategory(new SearchCategoryDetail { description = "Styling", active = true }, person, company);
            var items = new SearchItemService(Db, "Npgsql");
            // The search item points at the article by type, category and id, and
            // search_category_id ties it to the list read back below.
            items.UpsertSearchItem(new SearchItemDetail { search_category_id = searchCategory.id, entity_type_id = (int)Enums.MagSearchEntityType.Article, entity_category_id = category.id, entity_id = article.id }, person, company);

            var listed = Assert.Single(items.GetSearchItems(searchCategory.id));
            Assert.Equal("Curls", listed.entity_name);
            // entity_name is expected to be the article's title and entity_type the word Article,
            // both looked up from the saved ids.
            Assert.Equal("Article", listed.entity_type);
        }

        // A company's search categories come in their saved order in the breadcrumb list, the
        // top-level list (with a root's children as its subcategories) and a root's children.
        [Fact]
        public void SearchCategoriesComeInTheirSavedOrder()
        {
            int company = NewId(), person = NewId();
            var searches = new SearchCategoryService(Db, "Npgsql");
            // Saves a search category with its order and parent, where 0 means top level, and
            // returns its id.
            Func<string, int, int, int> save = (name, order, parent) => searches.UpsertSearchCategory(new SearchCategoryDetail { description = name, order = order, parent_id = parent, active = true }, person, company).id;
            // Nails is saved before Hair, and Waves before Curls, the reverse of their order
            // values, so an order that follows insertion would fail the assertions.
            save("Nails", 2, 0);
            int hair = save("Hair", 1, 0);
            save("Waves", 2, hair);
            save("Curls", 1, hair);

            // Children follow right after their parent and read as Parent > Child, and siblings
            // sort by order: Hair (1) with Curls (1) then Waves (2), then Nails (2).
            Assert.Equal(new[] { "Hair", "Hair > Curls", "Hair > Waves", "Nails" }, searches.GetSearchCategoriesBreadcrumb(company, 0).Select(c => c.text));
            var top = searches.GetTopLevelCategories(company).categories;
            Assert.Equal(new[] { "Hair", "Nails" }, top.Select(c => c.description));
            // The first top-level entry is Hair, whose children appear in order as its
            // subcategories; GetSubCategoryDetails gives the same two.
            Assert.Equal(new[] { "Curls", "Waves" }, top[0].subcategories.Select(c => c.description));
            Assert.Equal(new[] { "Curls", "Waves" }, searches.GetSubCategoryDetails(hair, company).Select(c => c.description));
        }

        // A member confirms a published event; the event is listed in its category with the
        // member's participation status.
        [Fact]
        public void ConfirmedParticipationShowsOnTheCategorysEventList()
        {
            int company = NewId(), person = NewId();
            var categories = new EventCategoryService(Db, "Npgsql", FilesDb, "Npgsql");
            var events = new MagEventService(Db, "Npgsql", FilesDb, "Npgsql");
            var participants = new MagEventParticipantService(Db, "Npgsql", FilesDb, "Npgsql");

            EventCategoryDetail category = categories.UpsertEventCategory(new EventCategoryDetail { description = "Workshops", status = (int)Enums.EventCategoryStatus.Published, active = true }, person, company, Login(person, company));
            MagEventDetail saved = events.UpsertMagEvent(new MagEventDetail { title = "Make-up class", event_category_id = category.id, place = "Main store", date_time = new DateTime(2030, 5, 14, 18, 30, 0), max_registrations = 20, status = (int)Enums.EventStatus.Published, active = true }, person, company, Login(person, company));
            // Status 10 is the participation being asked for; the reply is an anonymous object
            // read through Field.
            object reply = participants.UpsertMagEventParticipant(new MagEventParticipantDTO { event_id = saved.id, status = 10 }, person, company);

            // The reply's status property is expected to be the int 1 for this accepted
            // confirmation.
            Assert.Equal(1, Field(reply, "status"));
            var listed = Assert.Single(events.GetEventsByCategory(company, category.id, person));
            Assert.Equal("Make-up class", listed.title);
            // event_location is expected to carry the event's place.
            Assert.Equal("Main store", listed.event_location);
            // Listing the category for the same person gives back the status 10 stored for them.
            Assert.Equal(10, listed.participation_status);
        }

        // Once an event's places are taken, a further confirmation is stored as interest (40)
        // and the member is told the event is full.
        [Fact]
        public void ConfirmationBeyondTheLimitIsStoredAsInterest()
        {
            int company = NewId(), first = NewId(), second = NewId();
            var events = new MagEventService(Db, "Npgsql", FilesDb, "Npgsql");
            var participants = new MagEventParticipantService(Db, "Npgsql", FilesDb, "Npgsql");
            // max_registrations of 1 leaves room for exactly one confirmation. The category id is
            // random and has no category row.
            MagEventDetail saved = events.UpsertMagEvent(new MagEventDetail { title = "Small tasting", event_category_id = NewId(), date_time = new DateTime(2030, 6, 1, 10, 0, 0), max_registrations = 1, status = (int)Enums.EventStatus.Published, active = true }, first, company, Login(first, company));

            object accepted = participants.UpsertMagEventParticipant(new MagEventParticipantDTO { event_id = saved.id, status = 10 }, first, company);
            // A second person asks for the same status 10 after the one place is taken.
            object full = participants.UpsertMagEventParticipant(new MagEventParticipantDTO { event_id = saved.id, status = 10 }, second, company);

            Assert.Equal("Your participation is confirmed.", Field(accepted, "msg"));
            Assert.Equal("Thank you for your interest. Event is fully subscribed.", Field(full, "msg"));
            // The second person's stored status is 40 even though they asked for 10, while the
            // first person keeps 10.
            Assert.Equal(40, Assert.Single(events.GetEventsByCategory(company, saved.event_category_id, second)).participation_status);
            Assert.Equal(10, Assert.Single(events.GetEventsByCategory(company, saved.event_category_id, first)).participation_status);
        }
        // A member already confirmed for a full event who confirms again keeps their place.
        [Fact]
        public void ConfirmedMemberConfirmingAgainAtTheLimitKeepsTheirPlace()
        {
            int company = NewId(), person = NewId();
            var events = new MagEventService(Db, "Npgsql", FilesDb, "Npgsql");
            var participants = new MagEventParticipantService(Db, "Npgsql", FilesDb, "Npgsql");
            MagEventDetail saved = events.UpsertMagEvent(new MagEventDetail { title = "Small tasting", event_category_id = NewId(), date_time = new DateTime(2030, 6, 1, 10, 0, 0), max_registrations = 1, status = (int)Enums.EventStatus.Published, active = true }, person, company, Login(person, company));

            // The first confirmation takes the only place.
            participants.UpsertMagEventParticipant(new MagEventParticipantDTO { event_id = saved.id, status = 10 }, person, company);
            // The same person confirms again at the limit; because the place taken is their own,
            // the reply and the stored status stay those of a confirmation.
            object again = participants.UpsertMagEventParticipant(new MagEventParticipantDTO { event_id = saved.id, status = 10 }, person, company);

            Assert.Equal("Your participation is confirmed.", Field(again, "msg"));
            Assert.Equal(10, Assert.Single(events.GetEventsByCategory(company, saved.event_category_id, person)).participation_status);
        }
        // An event loaded for the chart by a member in Athens shows its date text in Athens time.
        [Fact]
        public void EventForTheChartShowsItsDateInTheMembersTimeZone()
        {
            int company = NewId(), person = NewId();
            var events = new MagEventService(Db, "Npgsql", FilesDb, "Npgsql");
            // A login in the Europe/Athens IANA zone, used both to save and to read the event.
            var athens = new LoginInfo { person_id = person, company = company, timezonecode = "Europe/Athens" };
            EventCategoryDetail category = new EventCategoryService(Db, "Npgsql", FilesDb, "Npgsql").UpsertEventCategory(new EventCategoryDetail { description = "Workshops", active = true }, person, company, athens);
            // The time is an unspecified-kind DateTime, saved through the Athens login.
            MagEventDetail saved = events.UpsertMagEvent(new MagEventDetail { title = "Make-up class", event_category_id = category.id, date_time = new DateTime(2030, 5, 14, 18, 30, 0), max_registrations = 20, status = (int)Enums.EventStatus.Published, active = true }, person, company, athens);

            MagEventDetail read = events.GetEventForChart(saved.id, company, athens);

            // The expected text is formatted by the service's own getFullDateFormat from the same
            // 18:30 value that was saved. So the test holds when saving and reading shift the time
            // by the same zone in opposite directions.
            Assert.Equal(events.getFullDateFormat(new DateTime(2030, 5, 14, 18, 30, 0)), read.event_date);
        }
        // The top-level event categories loaded for a member in Athens show the events of a
        // subcategory in Athens time, as those of the top level.
        [Fact]
        public void SubcategoryEventsShowTheirTimesInTheMembersTimeZone()
        {
            int company = NewId(), person = NewId();
            var athens = new LoginInfo { person_id = person, company = company, timezonecode = "Europe/Athens" };
            var categories = new EventCategoryService(Db, "Npgsql", FilesDb, "Npgsql");
            // Saves a published category under the given parent (0 for top level) through the
            // Athens login and returns its id.
            Func<int, int> category = parent => categories.UpsertEventCategory(new EventCategoryDetail { description = "Workshops", parent_id = parent, status = (int)Enums.EventCategoryStatus.Published, active = true }, person, company, athens).id;
            // top must be saved before sub, so that sub can name it as its parent.
            int top = category(0), sub = category(top);
            // The same event, at the same time, goes into each category.
            foreach (int c in new[] { top, sub })
                new MagEventService(Db, "Npgsql", FilesDb, "Npgsql").UpsertMagEvent(new MagEventDetail { title = "Make-up class", event_category_id = c, date_time = new DateTime(2030, 5, 14, 18, 30, 0), max_registrations = 20, status = (int)Enums.EventStatus.Published, active = true }, person, company, athens);

            // The zone is passed here as a bare code rather than through a login.
            EventCategoryNodeDTO node = Assert.Single(categories.GetTopLevelCategories(company, (int)Enums.EventCategoryStatus.Published, person, "Europe/Athens").categories);

            // The top-level event and the subcategory event share one time, so equal date texts
            // mean both went through the same zone conversion.
            Assert.Equal(Assert.Single(node.events).event_date, Assert.Single(Assert.Single(node.subcategories).events).event_date);
        }
        // A suggestion removed from an event no longer gives its title among the event's suggestion titles.
        [Fact]
        public void RemovedEventSuggestionsTitleIsNotListed()
        {
            int company = NewId(), person = NewId();
            // Events are bare rows holding only a title and a company, which is enough for their
            // titles to be looked up.
            Func<string, int> evt = title => Row("insert into mag_event(title, company_id) values (@p0, @p1) returning id", title, company);
            int source = evt("Make-up class"), kept = evt("Nail art"), removed = evt("Perfume evening");
            // The repository is used directly; the kept and the removed suggestions both start
            // from source.
            var suggestions = new SELMELIN.Data.Repositories.Classes.Magazine.Event.MagEventSuggestedRepository(Db, "Npgsql", "id");
            suggestions.UpsertMagEventSuggested(new MagEventSuggested { mag_event_id = source, suggested_mag_event_id = kept }, person, company);
            MagEventSuggested gone = suggestions.UpsertMagEventSuggested(new MagEventSuggested { mag_event_id = source, suggested_mag_event_id = removed }, person, company);
            // The object returned by the save carries its id, so saving it again with is_deleted
            // set marks that suggestion deleted.
            gone.is_deleted = true;
            suggestions.UpsertMagEventSuggested(gone, person, company);

            // Only the kept suggestion's title remains.
            Assert.Equal(new[] { "Nail art" }, suggestions.GetExistingMagEventSuggestedTitle(company, source));
        }

        // A product saved with its custom field values reads back with the labels and values
        // of the company's active fields.
        [Fact]
        public void ProductReadsBackWithItsActiveCustomFields()
        {
            int company = NewId(), person = NewId();
            // The person gets an ADMIN role in the company before the product is read with their
            // id.
            NewRole(company, person, "ADMIN");
            var fields = new ProductCustomFieldSettingService(Db, "Npgsql", FilesDb, "Npgsql");
            var products = new ProductService(Db, "Npgsql", FilesDb, "Npgsql");

            // Upserting an empty list is expected to seed the company's custom field settings and
            // return them.
            var seeded = fields.UpsertMyProductCustomFieldSettings(new System.Collections.Generic.List<ProductCustomFieldSetting>(), person, company);
            // The seeded text_parametre_1 setting is the one turned on below under the title
            // Colour.
            ProductCustomFieldSetting colour = seeded.Single(x => x.param_column == "text_parametre_1");
            // The id is taken from the stored settings so that the following upsert changes the
            // stored row.
            colour.id = fields.GetMyProductCustomFieldSetting(company).Single(x => x.param_column == "text_parametre_1").id;
            colour.active = true;
            colour.title = "Colour";
            // This overload takes a single setting rather than a list.
            fields.UpsertMyProductCustomFieldSettings(colour, person, company);

            // text_parametre_2 gets a value, but its field was never turned on, so it should not
            // appear among the product's custom properties.
            ProductDetail saved = products.UpsertProduct(new ProductDetail { name = "Lipstick " + company, status = (int)Enums.ProductStatus.Published, active = true, ProductParametres = new ProductParamsDetail { text_parametre_1 = "Red", text_parametre_2 = "not a field in use" } }, person, company, Login(person, company));
            ProductDetail read = products.GetProductById(saved.id, person, company);

            Assert.Equal("Lipstick " + company, read.name);
            // Exactly one property is expected, with the active field's title as its label and the
            // product's value.
            var property = Assert.Single(read.CustomProperties);
            Assert.Equal("Colour", property.label);
            Assert.Equal("Red", property.value);
        }

        // The products grid filtered by name lists the company's matching products, not another company's.
        [Fact]
        public void ProductsGridFilteredByNameListsTheCompanysMatches()
        {
            int company = NewId(), person = NewId();
            var products = new ProductService(Db, "Npgsql", FilesDb, "Npgsql");
            // Saves a published product for the given owner company, logging in as that company,
            // and returns its id.
            Func<int, string, int> save = (owner, name) => products.UpsertProduct(new ProductDetail { name = name, status = (int)Enums.ProductStatus.Published, active = true, ProductParametres = new ProductParamsDetail() }, person, owner, Login(person, owner)).id;
            int red = save(company, "Red Lipstick"), pink = save(company, "Pink lipstick");
            save(company, "Serum");
            // The same name in company + 1 must not appear in this company's grid.
            save(company + 1, "Red Lipstick");
            // The filter value is upper case while the names are mixed case, so a like match must
            // ignore case to find both lipsticks. An empty sort field leaves the default order,
            // and the page index and size are strings.
            var paging = new PagingQuery { filter = new System.Collections.Generic.List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode("LIPSTICK", "name", "like") }, sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" };

            object grid = new SearchEngine(new ApplicationDbContext()).MagazineProducts(paging, company, Login(person, company));

            // The grid is anonymous: List holds the products, expected red then pink, and
            // TotalRows counts the two matches.
            Assert.Equal(new[] { red, pink }, ((System.Collections.Generic.IEnumerable<ProductDetail>)Field(grid, "List")).Select(p => p.id));
            Assert.Equal(2, Field(grid, "TotalRows"));
        }
        // The products grid filtered by status and sorted by name lists the company's products of that status in that order.
        [Fact]
        public void ProductsGridFilteredByStatusIsSortedByName()
        {
            int company = NewId(), person = NewId();
            var products = new ProductService(Db, "Npgsql", FilesDb, "Npgsql");
            Func<string, Enums.ProductStatus, int> save = (name, status) => products.UpsertProduct(new ProductDetail { name = name, status = (int)status, active = true, ProductParametres = new ProductParamsDetail() }, person, company, Login(person, company)).id;
            // Mask, Cream and Serum are published, and Balm below is a draft.
            int mask = save("Mask", Enums.ProductStatus.Published), cream = save("Cream", Enums.ProductStatus.Published), serum = save("Serum", Enums.ProductStatus.Published);
            save("Balm", Enums.ProductStatus.Draft);
            // The status filter compares the number of Published, given as a string; the sort is
            // by name, descending.
            var paging = new PagingQuery { filter = new List<FilterNode> { new FilterNode(((int)Enums.ProductStatus.Published).ToString(), "status", "equals") }, sortField = "name", sortOrder = "DESC", pageIndex = "1", pageSize = "10" };

            object grid = new SearchEngine(new ApplicationDbContext()).MagazineProducts(paging, company, Login(person, company));

            // By name descending the order is Serum, Mask, Cream; Balm is left out by its status,
            // so TotalRows is 3.
            Assert.Equal(new[] { serum, mask, cream }, ((IEnumerable<ProductDetail>)Field(grid, "List")).Select(p => p.id));
            Assert.Equal(3, Field(grid, "TotalRows"));
        }

        // A member group and a member segment saved for a company are offered in the
        // company's drop-downs, and the segment reads back with its status.
        [Fact]
        public void MemberGroupAndSegmentAreOfferedToTheCompany()
        {
            int company = NewId(), person = NewId();
            var groups = new MemberGroupService(Db, "Npgsql", FilesDb, "Npgsql");
            var segments = new MyProductMemberSegmentService(Db, "Npgsql", FilesDb, "Npgsql");

            MemberGroupDetail group = groups.UpsertMemberGroup(new MemberGroupDetail { title = "VIP clients", active = true }, person, company);
            MyProductMemberSegmentDetail segment = segments.UpsertMyProductMemberSegment(new MyProductMemberSegmentDetail { name = "Young adults", description = "18 to 25", status = (int)Enums.MagMyProductMemberSegmentStatus.Active }, person, company);

            // The group's list item gives its title as text; the segment's list item gives its id
            // as value.
            Assert.Equal("VIP clients", Assert.Single(groups.GetMemberGroupList(company)).text);
            Assert.Equal(segment.id, Assert.Single(segments.GetMemberSegmentList(company)).value);
            MyProductMemberSegmentDetail read = segments.GetMyProductMemberSegment(segment.id, company);
            Assert.Equal("Young adults", read.name);
            // status_label is expected to be the readable word for the Active status.
            Assert.Equal("Active", read.status_label);
        }
        // The members grid lists each person of the company once, device or not, with the
        // segments the member is in and the count of the member's reviews, sorted by that count as a number.
        [Fact]
        public void MembersGridListsEachMemberOfTheCompanyOnce()
        {
            int company = NewId(), admin = NewId();
            // Two members of this company and one of company + 1, all registered now.
            int ann = RegisteredMember(company, DateTime.UtcNow), bo = RegisteredMember(company, DateTime.UtcNow);
            RegisteredMember(company + 1, DateTime.UtcNow);
            // ann gets two device rows, yet the grid must still list her only once.
            Row("insert into company_user_mobile_devices(person_id, company_id, imei) values (@p0, @p1, 'a'), (@p0, @p1, 'b') returning person_id", ann, company);
            var segment = new MyProductMemberSegmentService(Db, "Npgsql", FilesDb, "Npgsql").UpsertMyProductMemberSegment(new MyProductMemberSegmentDetail { name = "Young adults", status = (int)Enums.MagMyProductMemberSegmentStatus.Active }, admin, company);
            // ann is put in the segment by a direct row; bo is in no segment.
            Row("insert into mag_my_product_member_segment_member(member_segment_id, company_id, member_id) values (@p0, @p1, @p2) returning member_id", segment.id, company, ann);
            foreach (var reviews in new[] { Tuple.Create(ann, 10), Tuple.Create(bo, 2) })
                Row("insert into marketplace_item_reviews(item_id, description, create_user, company_id, is_deleted) select -1, 'Good', @p0, @p1, false from generate_series(1, @p2) returning id", reviews.Item1, company, reviews.Item2);
            // Builds the grid for this company with no filter, sorted ascending by the named
            // field.
            Func<string, object> sortedBy = field => new SearchEngine(new SELMELIN.Data.Entity.ApplicationDbContext()).MagazineUsers1(new PagingQuery { filter = new System.Collections.Generic.List<Binarytree.Data.Extenders.FilterNode>(), sortField = field, sortOrder = "ASC", pageIndex = "1", pageSize = "10" }, company);

            object grid = sortedBy("person_id");

            var members = ((System.Collections.Generic.IEnumerable<MemberDTO>)Field(grid, "data")).ToList();
            // Sorted by person_id, ann is expected first, because she was inserted first.
            Assert.Equal(new[] { ann, bo }, members.Select(m => m.person_id));
            Assert.Equal("Young adults", members[0].segment);
            // Review counts come back as strings.
            Assert.Equal(new[] { "10", "2" }, members.Select(m => m.reviews));
            Assert.Equal(2, Field(grid, "total_entries"));
            // Sorted by reviews ascending, bo's 2 comes before ann's 10; compared as text, "10"
            // would sort before "2".
            Assert.Equal(new[] { bo, ann }, ((System.Collections.Generic.IEnumerable<MemberDTO>)Field(sortedBy("reviews"), "data")).Select(m => m.person_id));
        }
        // The scheduled run publishes a draft whose publish date has passed, and the article
        // then appears in its category.
        [Fact]
        public void ScheduledRunPublishesDueDrafts()
        {
            int company = NewId(), person = NewId(), category = NewId();
            var articles = new ArticleService(Db, "Npgsql", FilesDb, "Npgsql");
            // Due has an auto-publish date an hour ago and Later one three days ahead; both are
            // saved as drafts.
            articles.UpsertArticle(new ArticleDetail { title = "Due", category_id = category, status = (int)Enums.ArticleStatus.Draft, active = true, is_auto_publish = true, auto_publish_date = DateTime.UtcNow.AddHours(-1) }, person, company, Login(person, company));
            articles.UpsertArticle(new ArticleDetail { title = "Later", category_id = category, status = (int)Enums.ArticleStatus.Draft, active = true, is_auto_publish = true, auto_publish_date = DateTime.UtcNow.AddDays(3) }, person, company, Login(person, company));
            // Before the run neither draft is listed, so the listing afterwards shows exactly what
            // the run changed.
            Assert.Empty(articles.GetArticlesByCategory(company, category, false));

            // The run takes no company and is expected to publish every draft whose date has
            // passed.
            articles.Update_Scheduled_Article_Status_To_Published();

            // Only Due is published; Later stays a draft.
            Assert.Equal("Due", Assert.Single(articles.GetArticlesByCategory(company, category, false)).title);
        }

        // Seeds the company's product fields, visible to every role, and turns on the first text
        // field under the given title; returns its id.
        private static int ActiveTextField(ProductCustomFieldSettingService fields, int person, int company, string title)
        {
            // Upserting an empty list is expected to seed the fields and return them, which
            // NotNull checks.
            Assert.NotNull(fields.UpsertMyProductCustomFieldSettings(new System.Collections.Generic.List<ProductCustomFieldSetting>(), person, company));
            // The stored setting is read back, so its id is the stored one.
            ProductCustomFieldSetting field = fields.GetMyProductCustomFieldSetting(company).Single(x => x.param_column == "text_parametre_1");
            field.active = true;
            field.title = title;
            // Saving this single setting turns the field on under the title.
            fields.UpsertMyProductCustomFieldSettings(field, person, company);
            // Callers use the returned id to set which roles may see the field.
            return field.id;
        }

        // A field made visible to another role only is left out of the product for a person
        // whose role may not see it.
        [Fact]
        public void FieldHiddenFromThePersonsRoleIsLeftOut()
        {
            int company = NewId(), person = NewId();
            // The person is in the STORE role only.
            NewRole(company, person, "STORE");
            // OFFICE has nobody in it; the field is limited to this role's id.
            int office = NewRole(company, 0, "OFFICE");
            var fields = new ProductCustomFieldSettingService(Db, "Npgsql", FilesDb, "Npgsql");
            var products = new ProductService(Db, "Npgsql", FilesDb, "Npgsql");
            int field = ActiveTextField(fields, person, company, "Cost price");

            // The field is made visible to OFFICE alone, and the call reports true.
            Assert.True(fields.UpsertParamRolesVisibility(new System.Collections.Generic.List<int> { office }, field, person, company));
            ProductDetail saved = products.UpsertProduct(new ProductDetail { name = "Serum", active = true, ProductParametres = new ProductParamsDetail { text_parametre_1 = "12.50" } }, person, company, Login(person, company));

            // The visibility read back is exactly the OFFICE role.
            Assert.Equal(new[] { office }, fields.GetParamByRoleVisibility(field, company));
            // The person, who is in STORE only, is expected to see no custom properties, although
            // the value was saved.
            Assert.Empty(products.GetProductById(saved.id, person, company).CustomProperties);
        }

        // Saving a product's custom values changes the fields in use and keeps the stored
        // value of a field that is not.
        [Fact]
        public void SavingCustomValuesChangesOnlyFieldsInUse()
        {
            int company = NewId(), person = NewId();
            NewRole(company, person, "ADMIN");
            var fields = new ProductCustomFieldSettingService(Db, "Npgsql", FilesDb, "Npgsql");
            var products = new ProductService(Db, "Npgsql", FilesDb, "Npgsql");
            ActiveTextField(fields, person, company, "Colour");
            // Saved with Red in the active field and "kept" in text_parametre_2, a field not in
            // use.
            ProductDetail saved = products.UpsertProduct(new ProductDetail { name = "Nail polish", active = true, ProductParametres = new ProductParamsDetail { text_parametre_1 = "Red", text_parametre_2 = "kept" } }, person, company, Login(person, company));

            // Both values are sent again, changed; the other three arguments are false, false and
            // "en".
            ProductParamsResult result = products.SaveTicketCustomParams(new ProductParams { product_id = saved.id, text_parametre_1 = "Blue", text_parametre_2 = "overwritten" }, false, person, company, false, "en");

            // Only the field in use takes the new value; text_parametre_2 keeps its stored value,
            // and last_user is the saving person.
            Assert.Equal("Blue", result.ProductParams.text_parametre_1);
            Assert.Equal("kept", result.ProductParams.text_parametre_2);
            Assert.Equal(person, result.ProductParams.last_user);
        }
        // An approved event request pre-fills the event form with its own details until an
        // event has been made from it; from then on that event is shown instead.
        [Fact]
        public void EventRequestLeadsToTheEventMadeFromIt()
        {
            int company = NewId(), admin = NewId(), member = NewId();
            var requests = new EventRequestService(Db, "Npgsql", FilesDb, "Npgsql");
            var categories = new EventCategoryService(Db, "Npgsql", FilesDb, "Npgsql");
            var events = new MagEventService(Db, "Npgsql", FilesDb, "Npgsql");
            // The member saves the request through UpsertRewardTypeGroup, with its date and with
            // the hour and minute as separate numbers.
            EventRequest_Detail request = requests.UpsertRewardTypeGroup(new EventRequest_Detail { title = "Perfume evening", place = "Downtown", duration = 2, event_date_time = new DateTime(2030, 9, 1), Hours = 19, Minute = 30 }, member, company, Login(member, company));
            // ApproveRequest is expected to return the request's id.
            Assert.Equal(request.id, requests.ApproveRequest(request.id));
            // The approved request is listed by its title.
            Assert.Equal("Perfume evening", Assert.Single(requests.GetRewardTypeGroupList_ByID(company)).text);

            // No event has been made from the request yet.
            MagEventDetail prefilled = events.GetTempEvent(request.id, company);

            // An id of 0 shows the form is prefilled from the request, not loaded from a stored
            // event.
            Assert.Equal(0, prefilled.id);
            Assert.Equal("Perfume evening", prefilled.title);
            // The date 2030-09-01 with Hours 19 and Minute 30 is expected to combine into
            // 2030-09-01 19:30.
            Assert.Equal(new DateTime(2030, 9, 1, 19, 30, 0), prefilled.date_time);

            EventCategoryDetail category = categories.UpsertEventCategory(new EventCategoryDetail { description = "Evenings", status = (int)Enums.EventCategoryStatus.Published, active = true }, admin, company, Login(admin, company));
            MagEventDetail made = events.UpsertMagEvent(new MagEventDetail { title = "Perfume evening at Downtown", event_category_id = category.id, place = "Downtown", date_time = prefilled.date_time, max_registrations = 30, status = (int)Enums.EventStatus.Published, active = true }, admin, company, Login(admin, company));
            // The request is linked to the new event, and then its status is updated, in that
            // order.
            requests.UpdateEventReq(request.id, made.id);
            requests.UpdateEventReqstatus(request.id);

            // Now the event made from the request is shown, with its own id and title.
            MagEventDetail shown = events.GetTempEvent(request.id, company);
            Assert.Equal(made.id, shown.id);
            Assert.Equal("Perfume evening at Downtown", shown.title);
        }
        // The scheduled run publishes a due segment and fills it with the members whose custom
        // field holds the segment's attribute; the archive run closes it and empties it again.
        [Fact]
        public void ScheduledRunsFillAndEmptyADueSegment()
        {
            // dark and hairColour are random ids: dark has no person row and hairColour no field
            // setting row, and only custom field rows refer to them.
            int company = NewId(), admin = NewId(), dark = NewId(), hairColour = NewId();
            // blonde is the only registered member of the company.
            int blonde = RegisteredMember(company, DateTime.UtcNow); // with no age, country or status
            var segments = new MyProductMemberSegmentService(Db, "Npgsql", FilesDb, "Npgsql");
            var attributes = new MyProductMemberSegmentCustomAttributeService(Db, "Npgsql", FilesDb, "Npgsql");
            var memberFields = new MemberCustomFieldService(Db, "Npgsql", FilesDb, "Npgsql");
            // blonde's field holds 1 and dark's holds 2; the segment below selects 1.
            memberFields.UpsertMemberCustomField(new MemberCustomFieldDetail { person_id = blonde, custom_field_setting_id = hairColour, value = 1 }, admin, company);
            memberFields.UpsertMemberCustomField(new MemberCustomFieldDetail { person_id = dark, custom_field_setting_id = hairColour, value = 2 }, admin, company);
            // The segment is pending, with an auto-activation time an hour ago, so the publishing
            // run treats it as due.
            MyProductMemberSegmentDetail segment = segments.UpsertMyProductMemberSegment(new MyProductMemberSegmentDetail { name = "Blondes", status = (int)Enums.MagMyProductMemberSegmentStatus.Pending, is_auto_active = true, auto_active_date = DateTime.UtcNow.AddHours(-1) }, admin, company);
            // The segment selects attribute 1 of the hairColour field.
            attributes.UpsertMyProductMemberSegmentCustomAttribute(new System.Collections.Generic.List<MyProductMemberSegmentCustomAttributeVM> { new MyProductMemberSegmentCustomAttributeVM { param_id = hairColour, items = new System.Collections.Generic.List<MyProductMemberSegmentCustomAttributeListValue> { new MyProductMemberSegmentCustomAttributeListValue { attribute_id = 1 } } } }, segment.id, admin, company);

            segments.Update_Scheduled_Member_Segment_Status_To_Published();

            MyProductMemberSegmentDetail published = segments.GetMyProductMemberSegment(segment.id, company);
            Assert.Equal((int)Enums.MagMyProductMemberSegmentStatus.Published, published.status);
            // Only blonde matches attribute 1, so the member count is 1.
            Assert.Equal(1, published.current_member_count);

            // The archive date is set a minute in the past and saved before the archive run, which
            // then finds the segment due.
            published.is_auto_archive = true;
            published.auto_archive_date = DateTime.UtcNow.AddMinutes(-1);
            segments.UpsertMyProductMemberSegment(published, admin, company);
            segments.Update_Scheduled_Member_Segment_Status_To_Archived();

            MyProductMemberSegmentDetail closed = segments.GetMyProductMemberSegment(segment.id, company);
            // Closed is the label expected after archiving, and the segment then holds no members.
            Assert.Equal("Closed", closed.status_label);
            Assert.Equal(0, closed.current_member_count);
        }
        // The invitations grid lists the company's invitations with the invited person's
        // username.
        [Fact]
        public void InvitationsGridShowsTheInvitedUsername()
        {
            int company = NewId(), admin = NewId();
            int ann = RegisteredMember(company, DateTime.UtcNow);
            // The admin makes the invitation for ann.
            new ArticleSendInvitationService(Db, "Npgsql").UpsertInvitation(new ArticleSendInvitationDetail { person_id = ann, description = "Write for us" }, admin, company);
            var paging = new PagingQuery { filter = new System.Collections.Generic.List<Binarytree.Data.Extenders.FilterNode>(), pageIndex = "1", pageSize = "10" };

            // The grid is anonymous, with its rows under searchresults.
            object grid = new SendInvitationViewService(Db, "Npgsql").SearcInvetationView(paging, company);

            var listed = Assert.Single((System.Collections.Generic.IEnumerable<ArticleSendInvitation>)Field(grid, "searchresults"));
            Assert.NotNull(listed.uname);
            // The username shown is looked up again in person, and the id found must be ann's.
            Assert.Equal(ann, Row("select person_id from person where username = @p0", listed.uname));
        }

        // The reward type groups grid lists the company's reward type group.
        [Fact]
        public void RewardTypeGroupsGridListsTheCompanysGroup()
        {
            int company = NewId();
            // The group is inserted directly; the grid must list it and nothing else for the
            // company.
            int group = Row("insert into mywallet_reward_type_group (title, company_id, is_deleted) values ('Perks', @p0, false) returning id", company);
            var paging = new PagingQuery { filter = new System.Collections.Generic.List<Binarytree.Data.Extenders.FilterNode>(), pageIndex = "1", pageSize = "10" };

            object grid = new SearchEngine(new SELMELIN.Data.Entity.ApplicationDbContext()).SearchRewardTypeGroup(paging, company);

            Assert.Equal(group, Assert.Single((System.Collections.Generic.IEnumerable<SELMELIN.POCOs.MyWallet.RewardType_Group>)Field(grid, "Records")).id);
        }

        // Generating a segment by registration date adds the company's members with its
        // attribute registered since the rule's date, and not one registered before it.
        [Fact]
        public void SegmentGeneratedByRegistrationDateTakesTheMembersRegisteredSince()
        {
            int company = NewId(), admin = NewId(), hairColour = NewId();
            var memberFields = new MemberCustomFieldService(Db, "Npgsql", FilesDb, "Npgsql");
            // Members registered 1, 2 and 30 days ago, each then given value 1 for the field.
            var members = new[] { RegisteredMember(company, DateTime.UtcNow.AddDays(-1)), RegisteredMember(company, DateTime.UtcNow.AddDays(-2)), RegisteredMember(company, DateTime.UtcNow.AddDays(-30)) };
            foreach (int member in members)
                memberFields.UpsertMemberCustomField(new MemberCustomFieldDetail { person_id = member, custom_field_setting_id = hairColour, value = 1 }, admin, company);
            // The rule's date is 7 days ago, so the members registered 1 and 2 days ago fall after
            // it and the one registered 30 days ago falls before it.
            MyProductMemberSegmentDetail segment = new MyProductMemberSegmentService(Db, "Npgsql", FilesDb, "Npgsql").UpsertMyProductMemberSegment(new MyProductMemberSegmentDetail { name = "New", status = (int)Enums.MagMyProductMemberSegmentStatus.Active, user_registered_from = DateTime.UtcNow.AddDays(-7) }, admin, company);
            new MyProductMemberSegmentCustomAttributeService(Db, "Npgsql", FilesDb, "Npgsql").UpsertMyProductMemberSegmentCustomAttribute(new System.Collections.Generic.List<MyProductMemberSegmentCustomAttributeVM> { new MyProductMemberSegmentCustomAttributeVM { param_id = hairColour, items = new System.Collections.Generic.List<MyProductMemberSegmentCustomAttributeListValue> { new MyProductMemberSegmentCustomAttributeListValue { attribute_id = 1 } } } }, segment.id, admin, company);

            var generated = new MyProductMemberSegmentMemberService(Db, "Npgsql").GenerateMemberListByMemberSegmentId(segment.id, admin, company);

            // Both sides are sorted because the order of the generated members is not what is
            // checked.
            Assert.Equal(members.Take(2).OrderBy(p => p), generated.Select(m => m.member_id).OrderBy(p => p));
        }
        // A member is put only in the active segments whose attribute one of the
        // member's own custom fields holds, and a member group lists the people in it.
        [Fact]
        public void MemberJoinsTheSegmentsOfItsOwnFieldsAndGroupsListTheirMembers()
        {
            // dark is a random id with no person row, holding only a custom field value.
            int company = NewId(), admin = NewId(), dark = NewId(), hairColour = NewId();
            int blonde = RegisteredMember(company, DateTime.UtcNow); // with no age, country or status
            var segments = new MyProductMemberSegmentService(Db, "Npgsql", FilesDb, "Npgsql");
            var attributes = new MyProductMemberSegmentCustomAttributeService(Db, "Npgsql", FilesDb, "Npgsql");
            var memberFields = new MemberCustomFieldService(Db, "Npgsql", FilesDb, "Npgsql");
            memberFields.UpsertMemberCustomField(new MemberCustomFieldDetail { person_id = blonde, custom_field_setting_id = hairColour, value = 1 }, admin, company);
            memberFields.UpsertMemberCustomField(new MemberCustomFieldDetail { person_id = dark, custom_field_setting_id = hairColour, value = 2 }, admin, company);
            var segmentIds = new System.Collections.Generic.List<int>();
            // One segment per colour: the first selects attribute 1 and the second attribute 2,
            // and their ids are kept in that order in segmentIds.
            foreach (int colour in new[] { 1, 2 })
            {
                MyProductMemberSegmentDetail segment = segments.UpsertMyProductMemberSegment(new MyProductMemberSegmentDetail { name = "Hair " + colour, status = (int)Enums.MagMyProductMemberSegmentStatus.Active }, admin, company);
                attributes.UpsertMyProductMemberSegmentCustomAttribute(new System.Collections.Generic.List<MyProductMemberSegmentCustomAttributeVM> { new MyProductMemberSegmentCustomAttributeVM { param_id = hairColour, items = new System.Collections.Generic.List<MyProductMemberSegmentCustomAttributeListValue> { new MyProductMemberSegmentCustomAttributeListValue { attribute_id = colour } } } }, segment.id, admin, company);
                segmentIds.Add(segment.id);
            }
            var groups = new MemberGroupMemberService(Db, "Npgsql", FilesDb, "Npgsql");
            // The group id is random; only its member rows refer to it.
            int group = NewId();
            groups.UpsertMemberGroupMember(new MemberGroupMemberDetail { person_id = blonde, member_group_id = group }, admin, company);
            groups.UpsertMemberGroupMember(new MemberGroupMemberDetail { person_id = dark, member_group_id = group }, admin, company);

            // blonde's value 1 puts her in the first segment only, and dark's value 2 in the
            // second only.
            Assert.Equal(segmentIds[0], Assert.Single(segments.GenerateMemberSegmentListByMemberId(blonde, admin, company)).member_segment_id);
            Assert.Equal(segmentIds[1], Assert.Single(segments.GenerateMemberSegmentListByMemberId(dark, admin, company)).member_segment_id);
            // Both people are listed in the group; their order is not checked.
            Assert.Equal(new[] { blonde, dark }.OrderBy(p => p), groups.GetMemberGroupListByGroupId(company, group).Select(m => m.person_id).OrderBy(p => p));
        }
        // A member is not put in a segment whose attribute that the member's field holds was unselected.
        [Fact]
        public void MemberDoesNotJoinASegmentByAnUnselectedAttribute()
        {
            int company = NewId(), admin = NewId(), hairColour = NewId();
            int blonde = RegisteredMember(company, DateTime.UtcNow);
            var segments = new MyProductMemberSegmentService(Db, "Npgsql", FilesDb, "Npgsql");
            var attributes = new MyProductMemberSegmentCustomAttributeService(Db, "Npgsql", FilesDb, "Npgsql");
            new MemberCustomFieldService(Db, "Npgsql", FilesDb, "Npgsql").UpsertMemberCustomField(new MemberCustomFieldDetail { person_id = blonde, custom_field_setting_id = hairColour, value = 1 }, admin, company);
            MyProductMemberSegmentDetail segment = segments.UpsertMyProductMemberSegment(new MyProductMemberSegmentDetail { name = "Blondes", status = (int)Enums.MagMyProductMemberSegmentStatus.Active }, admin, company);
            var selection = new List<MyProductMemberSegmentCustomAttributeVM> { new MyProductMemberSegmentCustomAttributeVM { param_id = hairColour, items = new List<MyProductMemberSegmentCustomAttributeListValue> { new MyProductMemberSegmentCustomAttributeListValue { attribute_id = 1 } } } };
            attributes.UpsertMyProductMemberSegmentCustomAttribute(selection, segment.id, admin, company);
            // With attribute 1 selected, blonde joins the segment.
            Assert.Single(segments.GenerateMemberSegmentListByMemberId(blonde, admin, company));

            // The same selection is sent again with its one item marked deleted.
            selection[0].items[0].is_deleted = true;
            attributes.UpsertMyProductMemberSegmentCustomAttribute(selection, segment.id, admin, company);

            // blonde's field still holds 1, yet she now joins no segment.
            Assert.Empty(segments.GenerateMemberSegmentListByMemberId(blonde, admin, company));
        }
        // On the site's day-first dates, a member registered past the twelfth of a month is put in, and keeps, the segment its field puts it in.
        [Fact]
        public void MemberRegisteredPastTheTwelfthKeepsItsSegment()
        {
            int company = NewId(), admin = NewId(), hairColour = NewId();
            // 13 January 2020 reads 13/01/2020 under en-GB, and 13 cannot be a month, so this date
            // parses correctly only when it is read day first.
            int blonde = RegisteredMember(company, new DateTime(2020, 1, 13));
            var segments = new MyProductMemberSegmentService(Db, "Npgsql", FilesDb, "Npgsql");
            new MemberCustomFieldService(Db, "Npgsql", FilesDb, "Npgsql").UpsertMemberCustomField(new MemberCustomFieldDetail { person_id = blonde, custom_field_setting_id = hairColour, value = 1 }, admin, company);
            MyProductMemberSegmentDetail segment = segments.UpsertMyProductMemberSegment(new MyProductMemberSegmentDetail { name = "Blondes", status = (int)Enums.MagMyProductMemberSegmentStatus.Active }, admin, company);
            new MyProductMemberSegmentCustomAttributeService(Db, "Npgsql", FilesDb, "Npgsql").UpsertMyProductMemberSegmentCustomAttribute(new List<MyProductMemberSegmentCustomAttributeVM> { new MyProductMemberSegmentCustomAttributeVM { param_id = hairColour, items = new List<MyProductMemberSegmentCustomAttributeListValue> { new MyProductMemberSegmentCustomAttributeListValue { attribute_id = 1 } } } }, segment.id, admin, company);
            // A first generation, under the thread's own culture, puts blonde in the segment
            // before the en-GB run.
            segments.GenerateMemberSegmentListByMemberId(blonde, admin, company);

            List<MyProductMemberSegmentMemberDetail> generated;
            // The culture changes on this thread only and is put back in finally, even if
            // generation throws, so later code on the thread sees the culture it started with.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
            try
            {
                generated = segments.GenerateMemberSegmentListByMemberId(blonde, admin, company);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            // The second generation, under en-GB, still yields the segment.
            Assert.Equal(segment.id, Assert.Single(generated).member_segment_id);
            // A count of 1 shows that generating twice left a single membership row; count(*) is
            // cast to int for Row.
            Assert.Equal(1, Row("select count(*)::int from mag_my_product_member_segment_member where member_id = @p0 and member_segment_id = @p1", blonde, segment.id));
        }
        // The members grid lists the company's members whose username matches, with their
        // registration date and comment count, and leaves out a member of another company.
        [Fact]
        public void MembersGridListsTheMatchingMembersWithTheirComments()
        {
            int company = NewId();
            // Usernames begin with m and the company id, so the like filter matches only this
            // test's members.
            string name = "m" + company;
            // first has two comments and second has none.
            int first = NewMember(company, name + "a", 2), second = NewMember(company, name + "b", 0);
            // Same company, but the username does not match the filter.
            NewMember(company, "other" + company, 1);
            // A matching username in company + 1, which must be left out.
            NewMember(company + 1, name + "c", 1);
            var paging = new PagingQuery { filter = new List<FilterNode> { new FilterNode(name, "username", "like") }, sortField = "username", sortOrder = "ASC", pageIndex = "1", pageSize = "10" };

            object grid = new SearchEngine(new ApplicationDbContext()).MagazineUsers(paging, company);
            var rows = ((IEnumerable<MemberDTO>)Field(grid, "data")).ToList();

            Assert.Equal(new[] { first, second }, rows.Select(r => r.person_id));
            // Comment counts come as strings, in username order: 2 for first and 0 for second.
            Assert.Equal(new[] { "2", "0" }, rows.Select(r => r.comments));
            Assert.All(rows, r => Assert.Equal(company, r.company_id));
            Assert.NotNull(rows[0].registered_date);
            Assert.Equal(2, Field(grid, "total_entries"));
        }
        // The members grid filtered by a group and to at most two comments lists a member with
        // two comments, two groups, two custom fields and two segments: each comment counts once.
        [Fact]
        public void MembersGridCountsEachCommentOnceForTheCommentFilter()
        {
            int company = NewId(), group = NewId();
            int member = NewMember(company, "m" + company, 2);
            // Two passes: the first uses the filtered group and the second a random one, so the
            // member ends up in two groups.
            foreach (int g in new[] { group, NewId() })
            {
                // Each pass adds one group row, one custom field row with a random setting id, and
                // one segment row with a random segment id.
                Row("insert into mag_member_group_member(person_id, member_group_id, company_id, is_deleted) values (@p0, @p1, @p2, false) returning id", member, g, company);
                Row("insert into mag_member_custom_field(person_id, custom_field_setting_id, value, company_id, is_deleted) values (@p0, @p1, 1, @p2, false) returning id", member, NewId(), company);
                Row("insert into mag_my_product_member_segment_member(member_segment_id, company_id, member_id) values (@p0, @p1, @p2) returning member_id", NewId(), company, member);
            }
            // Two groups, two fields and two segments make 2 × 2 × 2 = 8 combinations. So counting
            // each comment once per combination would give 16, past the limit of 2, and the member
            // passes only if the two comments count once each.
            var paging = new PagingQuery { filter = new List<FilterNode> { new FilterNode(group.ToString(), "group", "equals"), new FilterNode("2", "comments_count_end", "<=") }, sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" };

            object grid = new SearchEngine(new ApplicationDbContext()).MagazineUsers(paging, company);

            MemberDTO row = Assert.Single((IEnumerable<MemberDTO>)Field(grid, "data"));
            Assert.Equal(member, row.person_id);
            Assert.Equal("2", row.comments);
        }
        // The members grid sorted by comments or by reviews, descending, puts 12 before 3 before 2 (as numbers).
        [Fact]
        public void MembersGridSortsByCommentsAndReviewsAsNumbers()
        {
            int company = NewId();
            // Comment counts of 12, 3 and 2, in that order.
            int[] members = { NewMember(company, "m" + company + "a", 12), NewMember(company, "m" + company + "b", 3), NewMember(company, "m" + company + "c", 2) };
            for (int i = 0; i < 3; i++)
                Row("insert into marketplace_item_reviews(item_id, description, create_user, company_id, is_deleted) select -1, 'Good', @p0, @p1, false from generate_series(1, @p2) returning id", members[i], company, new[] { 12, 3, 2 }[i]);
            Func<string, IEnumerable<int>> sortedBy = field => ((IEnumerable<MemberDTO>)Field(new SearchEngine(new ApplicationDbContext()).MagazineUsers(new PagingQuery { filter = new List<FilterNode>(), sortField = field, sortOrder = "DESC", pageIndex = "1", pageSize = "10" }, company), "data")).Select(m => m.person_id);

            // Descending as numbers gives 12, 3, 2, the order members was built in; descending as
            // text would give 3, 2, 12.
            Assert.Equal(members, sortedBy("comments"));
            Assert.Equal(members, sortedBy("reviews"));
        }
        // A member of two companies shows in each company's members grid only that company's comments, reviews and segments.
        [Fact]
        public void MembersGridCountsOnlyTheCompanysCommentsReviewsAndSegments()
        {
            int company = NewId(), other = company + 1, admin = NewId();
            int member = RegisteredMember(company, DateTime.UtcNow);
            // The member is also linked to company + 1.
            Row("insert into company_people(company_id, person_id) values (@p0, @p1) returning person_id", other, member);
            foreach (var c in new[] { Tuple.Create(company, 2, "Young"), Tuple.Create(other, 1, "Old") })
            {
                // Three posts per company: the first Item2 are comments and the rest reviews. So
                // the company gets 2 comments and 1 review, and the other company 1 comment and 2
                // reviews.
                for (int i = 0; i < 3; i++)
                    if (i < c.Item2) new ArticleCommentService(Db, "Npgsql").UpsertArticleComment(new ArticleCommentDetail { description = "Nice" }, member, c.Item1);
                    else new SELMELIN.Data.Services.Marketplacenew.ItemReviewServices(Db, "Npgsql").UpsertItemReview(new SELMELIN.POCOs.MarketplaceNew.ItemReviews_Detail { description = "Good" }, member, c.Item1);
                // One active segment per company, named Young or Old, each holding the member.
                int segment = new MyProductMemberSegmentService(Db, "Npgsql").UpsertMyProductMemberSegment(new MyProductMemberSegmentDetail { name = c.Item3, status = (int)Enums.MagMyProductMemberSegmentStatus.Active }, admin, c.Item1).id;
                new MyProductMemberSegmentMemberService(Db, "Npgsql").UpsertMemberSegmentMember(new MyProductMemberSegmentMemberDetail { member_id = member, member_segment_id = segment }, admin, c.Item1);
            }
            // Reads the single grid row for the given company.
            Func<int, MemberDTO> row = c => Assert.Single((IEnumerable<MemberDTO>)Field(new SearchEngine(new ApplicationDbContext()).MagazineUsers(new PagingQuery { filter = new List<FilterNode>(), sortField = "", sortOrder = "", pageIndex = "1", pageSize = "10" }, c), "data"));

            MemberDTO first = row(company), second = row(other);
            // Each company's row shows only its own counts and segment.
            Assert.Equal(new[] { "2", "1", "Young" }, new[] { first.comments, first.reviews, first.segment });
            Assert.Equal(new[] { "1", "2", "Old" }, new[] { second.comments, second.reviews, second.segment });
        }
        // The segments grid, filtered by a member, lists the segments that hold that member
        // (not one that holds only another member), sorted by their start date.
        [Fact]
        public void SegmentsGridListsTheSegmentsOfAMemberByStartDate()
        {
            int company = NewId(), admin = NewId(), member = NewId(), other = NewId();
            var segments = new MyProductMemberSegmentService(Db, "Npgsql", FilesDb, "Npgsql");
            // Saves an active segment whose auto-activation date is today plus the given number of
            // days, and returns its id.
            Func<string, int, int> segment = (name, days) => segments.UpsertMyProductMemberSegment(new MyProductMemberSegmentDetail { name = name, status = (int)Enums.MagMyProductMemberSegmentStatus.Active, auto_active_date = DateTime.Today.AddDays(days) }, admin, company).id;
            // Later starts in 5 days, Sooner in 1, and Others today.
            int later = segment("Later", 5), sooner = segment("Sooner", 1), others = segment("Others", 0);
            using (var cn = new NpgsqlConnection(Db))
            {
                cn.Open();
                // member is in Later and Sooner, and other is in Sooner and Others, so Sooner
                // holds two people and Others holds only other.
                var cmd = new NpgsqlCommand("insert into mag_my_product_member_segment_member(member_segment_id, company_id, member_id) values (@l, @c, @m), (@s, @c, @m), (@s, @c, @o), (@x, @c, @o)", cn);
                foreach (var v in new[] { Tuple.Create("l", later), Tuple.Create("s", sooner), Tuple.Create("x", others), Tuple.Create("c", company), Tuple.Create("m", member), Tuple.Create("o", other) })
                    cmd.Parameters.AddWithValue(v.Item1, v.Item2);
                cmd.ExecuteNonQuery();
            }
            // Filtered to member and sorted by start date, ascending.
            var paging = new PagingQuery { filter = new List<FilterNode> { new FilterNode(member.ToString(), "member", "equals") }, sortField = "start_run_date", sortOrder = "ASC", pageIndex = "1", pageSize = "10" };

            object grid = new SearchEngine(new ApplicationDbContext()).MagazineMemberSegment(paging, company);

            var rows = ((IEnumerable<MyProductMemberSegmentDTO>)Field(grid, "rows")).ToList();
            // Sooner (day 1) comes before Later (day 5); Others, which does not hold member, is
            // left out.
            Assert.Equal(new[] { sooner, later }, rows.Select(r => r.id));
            // Sooner counts 2 members and Later counts 1.
            Assert.Equal(new[] { 2, 1 }, rows.Select(r => r.member_count));
            // The start date shown is the auto-activation date, today plus one day.
            Assert.Equal(DateTime.Today.AddDays(1), rows[0].start_run_date);
        }
        // The segment members grid, sorted by username with no segment filter, lists the company's segment members in
        // that order, with their count.
        [Fact]
        public void SegmentMembersGridSortedByUsernameListsThemInOrder()
        {
            int company = NewId(), admin = NewId(), segment = NewId();
            // A title row that the persons below refer to.
            int title = Row("insert into sys_title(title_description, active) values ('Ms', 1) returning title_id");
            var segmentMembers = new MyProductMemberSegmentMemberService(Db, "Npgsql");
            // Makes a person whose username is the letter plus the company id, with the title;
            // puts them in the random segment and returns their id.
            Func<string, int> member = name => segmentMembers.UpsertMemberSegmentMember(new MyProductMemberSegmentMemberDetail { member_segment_id = segment, member_id = Row("insert into person(first_name, last_name, username, title) values ('Ann', 'Lee', @p0, @p1) returning person_id", name + company, title) }, admin, company).member_id;
            // Inserted as b, c, a, so a username sort differs from insertion order.
            int b = member("b"), c = member("c"), a = member("a");
            var paging = new PagingQuery { filter = new List<FilterNode>(), sortField = "username", sortOrder = "ASC", pageIndex = "1", pageSize = "10" };

            object grid = new SearchEngine(new ApplicationDbContext()).GetMemberSegmentList(paging, company);

            // Sorted by username the order is a, b, c, and totalRows is 3.
            Assert.Equal(new[] { a, b, c }, ((IEnumerable<MyProductMemberSegmentMemberDetail>)Field(grid, "items")).Select(m => m.member_id));
            Assert.Equal(3, Field(grid, "totalRows"));
        }
        // Product categories saved under a parent form the company's category tree.
        [Fact]
        public void CategoriesFormTheCompanysTree()
        {
            int company = NewId(), person = NewId();
            var categories = new ProductCategoryService(Db, "Npgsql", FilesDb, "Npgsql");
            ProductCategoryDetail hair = categories.UpsertProductCategory(new ProductCategoryDetail { description = "Hair", active = true, status = (int)Enums.ProductCategoryStatus.Published }, person, company);
            // Hair gets a three-byte image, uploaded as pending and then linked.
            categories.UpdateProductCategoryIdInProductCategoryAttachment(hair.id, categories.InsertPendingProductCategoryAttachment(new ProductCategoryAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = company }, person, company).id);
            // Shampoo is a draft child of Hair.
            categories.UpsertProductCategory(new ProductCategoryDetail { description = "Shampoo", parent_id = hair.id, active = true, status = (int)Enums.ProductCategoryStatus.Draft }, person, company);
            // A category of company + 1, which must not appear in this tree.
            categories.UpsertProductCategory(new ProductCategoryDetail { description = "Elsewhere", active = true }, person, company + 1);

            ProductCategoryTree tree = categories.GetProductCategoryTree(company);

            var root = Assert.Single(tree.nodes);
            Assert.Equal("Hair", root.description);
            // The bytes 1, 2, 3 again give AQID.
            Assert.Equal("data:image/png;base64,AQID", root.image);
            // folder is expected to be true for Hair, which has a child.
            Assert.True(root.folder);
            var child = Assert.Single(root.children);
            Assert.Equal("Shampoo", child.description);
            // The child's status_label is expected to be the word for its draft status.
            Assert.Equal("Draft", child.status_label);
        }
        // A category's image is read back by the category's id, and after a new upload the new one is.
        [Fact]
        public void CategoryImageReadsBackAndANewUploadReplacesIt()
        {
            int company = NewId(), person = NewId();
            var categories = new ProductCategoryService(Db, "Npgsql", FilesDb, "Npgsql");
            ProductCategoryDetail hair = categories.UpsertProductCategory(new ProductCategoryDetail { description = "Hair", active = true }, person, company);
            Func<byte[], string> upload = data =>
            {
                // Uploads the bytes as pending, links them to Hair and reads the image back by the
                // category's id.
                categories.UpdateProductCategoryIdInProductCategoryAttachment(hair.id, categories.InsertPendingProductCategoryAttachment(new ProductCategoryAttachment { file_data = data, company_id = company }, person, company).id);
                return categories.GetProductCategoryImageByProductCategoryId(hair.id);
            };

            Assert.Equal("data:image/png;base64,AQID", upload(new byte[] { 1, 2, 3 }));
            // The bytes 4, 5, 6 split into the six-bit groups 1, 0, 20 and 6, which Base64 writes
            // as BAUG, so the second upload is the one served.
            Assert.Equal("data:image/png;base64,BAUG", upload(new byte[] { 4, 5, 6 }));
        }
        // Another company's uploaded image is not linked to a category.
        [Fact]
        public void CategoryImageOfAnotherCompanyIsNotLinked()
        {
            int company = NewId(), person = NewId();
            var categories = new ProductCategoryService(Db, "Npgsql", FilesDb, "Npgsql");
            ProductCategoryDetail hair = categories.UpsertProductCategory(new ProductCategoryDetail { description = "Hair", active = true }, person, company);
            // The attachment is uploaded for company + 1.
            int other = categories.InsertPendingProductCategoryAttachment(new ProductCategoryAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = company + 1 }, person, company + 1).id;

            // Linking it to this company's category is refused with false, and no image is served
            // afterwards.
            Assert.Equal(false, categories.UpdateProductCategoryIdInProductCategoryAttachment(hair.id, other));
            Assert.Equal("", categories.GetProductCategoryImageByProductCategoryId(hair.id));
        }
        // Moving a top-level category under another renumbers only its own company's top level.
        [Fact]
        public void MovedCategoryLeavesOtherCompaniesOrderAlone()
        {
            int company = NewId(), person = NewId();
            var categories = new ProductCategoryService(Db, "Npgsql", FilesDb, "Npgsql");
            // Hair and Shampoo are top-level in this company; Elsewhere in company + 1 has order
            // 900.
            ProductCategoryDetail hair = categories.UpsertProductCategory(new ProductCategoryDetail { description = "Hair", active = true }, person, company);
            ProductCategoryDetail shampoo = categories.UpsertProductCategory(new ProductCategoryDetail { description = "Shampoo", order = 1, active = true }, person, company);
            ProductCategoryDetail other = categories.UpsertProductCategory(new ProductCategoryDetail { description = "Elsewhere", order = 900, active = true }, person, company + 1);

            // Moving Shampoo under Hair takes it out of this company's top level, which is then
            // renumbered.
            shampoo.parent_id = hair.id;
            categories.UpsertProductCategory(shampoo, person, company);

            // order is quoted because it is an SQL keyword; Elsewhere's value must still be 900.
            Assert.Equal(900, Row("select \"order\" from mag_product_category where id = @p0", other.id));
        }
        // An image saved for an article, event or search category comes back with the
        // category in the company's tree.
        [Fact]
        public void CategoryImagesComeBackInTheirTrees()
        {
            int company = NewId(), person = NewId();
            var articles = new ArticleCategoryService(Db, "Npgsql", FilesDb, "Npgsql");
            var events = new EventCategoryService(Db, "Npgsql", FilesDb, "Npgsql");
            var searches = new SearchCategoryService(Db, "Npgsql");
            // One category of each kind for the company: article, event and search.
            int article = articles.UpsertCategory(new ArticleCategoryDetail { description = "Hair", active = true }, person, company, Login(person, company)).id;
            int evt = events.UpsertEventCategory(new EventCategoryDetail { description = "Workshops", active = true }, person, company, Login(person, company)).id;
            int search = searches.UpsertSearchCategory(new SearchCategoryDetail { description = "Hair", active = true }, person, company).id;
            // Each category gets the same three bytes, uploaded as pending and then linked by its
            // own service.
            articles.UpdateCategoryIdInCategoryAttachment(article, articles.InsertPendingCategoryAttachment(new CategoryAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = company }, person, company).id);
            events.UpdateEventCategoryIdInEventCategoryAttachment(evt, events.InsertPendingEventCategoryAttachment(new EventCategoryAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = company }, person, company).id);
            searches.UpdateSearchCategoryIdInSearchCategoryAttachment(search, searches.InsertPendingSearchCategoryAttachment(new SearchCategoryAttachment { file_data = new byte[] { 1, 2, 3 }, company_id = company }, person, company).id);

            // Each tree has its one category, with the image as a data URI.
            Assert.Equal("data:image/png;base64,AQID", Assert.Single(articles.GetArticleCategoryTree(company, Login(person, company)).nodes).image);
            Assert.Equal("data:image/png;base64,AQID", Assert.Single(events.GetEventCategoryTree(company, Login(person, company)).nodes).image);
            Assert.Equal("data:image/png;base64,AQID", Assert.Single(searches.GetSearchCategoryTree(company).nodes).image);
        }
    }
}
