/*
 * Reads and writes magazine articles on top of a Dapper repository base class. The five SQL
 * properties give the base class templates for its generic select, count, insert, update and
 * delete, while the added methods build their own SQL strings and run them through QueryContext or
 * ExecuteQuery. UpsertArticle converts the user's local dates to UTC, stamps audit fields and then
 * picks Insert or Update from the id. The detail and list readers add min_heart into
 * total_favorites and clear auto dates whose flags are off. Get_Article_To_Publish and
 * Get_Article_To_Archive select rows whose auto dates have passed, and
 * Update_Scheduled_Article_Status writes a new status back through Update.
 */
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Profile;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class ArticleRepository : DapperRepository<Article>
    {
        public ArticleRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ArticleRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        /// <summary>
        /// Reads from mag_article_view rather than the table, which is where joined columns such as
        /// category_description and reward_title come from; the braced placeholders are filled by
        /// the base class.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	id,title,category_id,category_description,reward_title,description,status,published_date,retracted_date,active,create_date,create_user,last_update,last_user,company_id,is_deleted,min_heart,min_view,article_full_name,embed_url,Reward_type_id,reward_for_shearing
                        FROM mag_article_view {where} {orderby} {page_offset} {page_limit};";
            }
        }
        /// <summary>
        /// Counts from the mag_article table while selectSql reads the view, so a shared {where}
        /// clause works only if it uses columns the table also has.
        /// </summary>
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mag_article {where};";
            }
        }
        /// <summary>
        /// The id is not in the column list, so the database assigns it, and RETURNING * hands back
        /// the stored row with that id so Insert can return it.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_article(title,category_id,description,status,published_date,retracted_date,create_date,create_user,last_update,last_user,company_id,is_deleted,active,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id,min_heart,min_view,article_full_name,embed_url,reward_for_shearing,Reward_type_id)
						VALUES (:title,:category_id,:description,:status,:published_date,:retracted_date,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:active,:is_auto_publish,:auto_publish_date,:is_auto_archive,:auto_archive_date,:rendering_layout_template_id,:min_heart,:min_view,:article_full_name,:embed_url,:reward_for_shearing,:Reward_type_id)
                        RETURNING *;";
            }
        }
        /// <summary>
        /// create_date, create_user and company_id are not written, so an update keeps the original
        /// creator and company.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE mag_article 
                            SET title=:title,
                                category_id=:category_id,
                                description=:description,
                                status=:status,
                                published_date=:published_date,
                                retracted_date=:retracted_date,
                                last_update=:last_update,
                                last_user=:last_user,
                                is_deleted=:is_deleted,
                                active=:active,
                                is_auto_publish=:is_auto_publish,
                                auto_publish_date=:auto_publish_date,
                                is_auto_archive=:is_auto_archive,
                                auto_archive_date=:auto_archive_date,
                                rendering_layout_template_id=:rendering_layout_template_id,
                                min_heart=:min_heart,
                                min_view=:min_view,
                                article_full_name = :article_full_name, 
                                embed_url=:embed_url,
                                reward_for_shearing =:reward_for_shearing,
                                Reward_type_id=:Reward_type_id
                         WHERE id=:id
                            RETURNING *;";
            }
        }
        /// <summary>
        /// Removes only the article row; DeleteArticle clears the attachment, tag and suggested
        /// rows before it deletes the article.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mag_article WHERE id=:id;";
            }
        }

        /// <summary>
        /// Changes data in place before saving it. An id of 0 inserts and any other id updates, and
        /// loginInfo.timezonecode is the zone the entered dates are read in.
        /// </summary>
        public ArticleDetail UpsertArticle(ArticleDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            // The auto publish date is converted only while the flag is set; with the flag off it
            // is saved exactly as entered.
            if (data.is_auto_publish)
            {
                if (data.auto_publish_date.HasValue)
                    data.auto_publish_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_publish_date.Value);
            }

            if (data.is_auto_archive)
            {
                if (data.auto_archive_date.HasValue)
                    data.auto_archive_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_archive_date.Value);
            }
            // published_date is converted whenever it has a value, whatever the auto flags say.
            if (data.published_date.HasValue)
            {
                data.published_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.published_date.Value);

            }
               
            Article result = new Article();
            if (data.id == 0)
            {
                // A new article with no published_date falls back to DateTime.Now from the server
                // clock, which is not passed through the converter.
                data.published_date = data.published_date.HasValue ? data.published_date : DateTime.Now;
                // retracted_date is overwritten with the current time on both the insert and the
                // update path.
                data.retracted_date = DateTime.Now;
                // Company and creation fields are set only on insert, matching updateSql, which
                // leaves them untouched.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                result = new Article(data);
                // The row returned by Insert replaces the Article built from data, so the result
                // carries the database id.
                result = Insert(result);
            }
            else
            {
                data.retracted_date = DateTime.Now;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                result = new Article(data);
                result = Update(result);
            }

            string query = $"SELECT * from person_company_role p WHERE person_id={personID}";
            dynamic person_company_role = null;
            // Opens its own executor from ConnectionHelpers instead of the repository's context,
            // so this lookup runs on a separate connection.
            using (var db = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                person_company_role = db.Query<POCOs.Company.CompanyRoleRelatedRole>(query);
            }

            // A person with no role row gets the saved article back unchanged. Otherwise
            // create_user on the returned object holds the first role_id, not a person id.
            if (person_company_role != null && person_company_role.Count > 0)
            {
                result.create_user = person_company_role[0].role_id;
            }


            return new ArticleDetail(result);
        }

        /// <summary>
        /// The inner join on the category means an article whose category row is missing is not
        /// found. With no match FirstOrDefault gives null, and reading is_auto_publish on it then
        /// throws.
        /// </summary>
        public ArticleDetail GetArticleDetail(int article_id, int companyID)
        {
            string query = $"SELECT ma.*,mac.description as category_description,r.title as reward_title  FROM mag_article ma INNER JOIN mag_article_category mac ON ma.category_id = mac.id Left JOIN mywallet_reward_type_header r ON ma.Reward_type_id = r.id\r\n WHERE ma.id = {article_id} AND ma.company_id = {companyID};";
            var result = QueryContext<ArticleDetail>(query).FirstOrDefault();

            // With a flag off, its date is cleared so callers see no schedule for that action.
            if (!result.is_auto_publish)
                result.auto_publish_date = null;

            if (!result.is_auto_archive)
                result.auto_archive_date = null;

            return result;
        }

        /// <summary>
        /// Returns the first status 0 row that this person created in the company, or null if there
        /// is none.
        /// </summary>
        public ArticleDetail GetTempArticleDetail(int person_id, int companyID)
        {
            string query = $"SELECT ma.*,mac.description as category_description,r.title as reward_title FROM mag_article ma INNER JOIN mag_article_category mac ON ma.category_id = mac.id Left JOIN mywallet_reward_type_header r ON ma.Reward_type_id = r.id\r\n WHERE ma.create_user = {person_id} AND ma.company_id = {companyID} and ma.status = 0;";
            return QueryContext<ArticleDetail>(query).FirstOrDefault();
        }

        /// <summary>
        /// Deletes the attachment, tag and suggested rows and then the article, as four separate
        /// statements in that order. An artId of 0 runs nothing. The id passed in is returned
        /// whether or not any rows were removed.
        /// </summary>
        public int DeleteArticle(int artId)
        {
            string sql = string.Empty;
            string sql2 = string.Empty;
            string sql3 = string.Empty;
            string sql4 = string.Empty;
            if (artId != 0)
            {
                sql2 = $"DELETE FROM mag_article_attachment WHERE article_id = {artId};";
                sql3 = $"DELETE FROM mag_article_tag WHERE article_id = {artId};";
                sql4 = $"DELETE FROM mag_article_suggested WHERE article_id = {artId};";
                sql = $"DELETE FROM mag_article WHERE id = {artId};";
                ExecuteQuery(sql2);
                ExecuteQuery(sql3);
                ExecuteQuery(sql4);
                ExecuteQuery(sql);
            }
            return artId;
        }

        public List<Generic_DropdownList> GetArticlesByCategoryId(int company_id, int category_id, bool isPublishedOnly)
        {
            List<Generic_DropdownList> list = new List<Generic_DropdownList>();
            string query = "";
            // Chooses among three queries. For example, company 5 with category 0 and
            // isPublishedOnly false reaches the last branch and filters on category_id = 0, so it
            // lists only articles stored with that category value.
            if (isPublishedOnly && category_id > 0)
            {
                query = string.Format("SELECT id,title FROM mag_article WHERE company_id = {0} AND category_id = {1} AND status = {2};", company_id, category_id, (int)Enums.ArticleStatus.Published);
            }
            else if (isPublishedOnly && category_id == 0)
            {
                query = string.Format("SELECT id,title FROM mag_article WHERE company_id = {0} AND status = {1};", company_id, (int)Enums.ArticleStatus.Published);
            }
            else
            {
                query = string.Format("SELECT id,title FROM mag_article WHERE company_id = {0} AND category_id = {1};", company_id, category_id);
            }
            // Only id and title are selected, so only those fields are filled on each ArticleView.
            var _list = QueryContext<ArticleView>(query).ToList();
            foreach (var item in _list)
            {
                list.Add(new Generic_DropdownList { value = item.id, text = item.title });
            }
            return list;
        }

        //For User get favouriteArticle List 
        public List<ArticleDetail> GetFavouriteArticle( int PersonID , int CompanyID)
        {
            List<ArticleDetail> favoriteArtcile_list = new List<ArticleDetail>();
            string query = string.Empty;
            // The arguments are given as CompanyID then PersonID, so {1} binds person_id and {0}
            // binds company_id.
            query = string.Format("select * from mag_Favorite_article_view where person_id = {1} and company_id = {0} and is_deleted = false;", CompanyID, PersonID);

            return QueryContext<ArticleDetail>(query).ToList(); ;
                    }

        /// <summary>
        /// Returns true when no article in the company uses the category and false when at least
        /// one does.
        /// </summary>
        public bool GetArticlecategory(int category_id , int companyID)
        {
            string query = $"SELECT ma.id FROM mag_article ma  WHERE ma.category_id = {category_id} AND ma.company_id = {companyID};";
            var result = QueryContext<ArticleDetail>(query).FirstOrDefault();

            if (result == null)
            {
                return true;
            }

            return false;
        }
        public List<ArticleDTO> GetArticlesByCategory(int company_id, int category_id, bool loadImage)
        {
            // The join keeps only attachments flagged as the List image type, and the newest
            // last_update comes first. Only published, active articles are returned.
            string query = $"SELECT ma.id,ma.title,ma.article_full_name,ma.embed_url,ma.Reward_type_id,ma.reward_for_shearing,ma.category_id,ma.published_date, ma.min_heart,ma.min_view,mac.file_data image,ma.total_favorites FROM mag_article ma LEFT OUTER JOIN mag_article_attachment mac ON (ma.id = mac.article_id AND mac.flag = {(int)Enums.ArticleImageType.List}) WHERE ma.company_id = {company_id} AND ma.category_id = {category_id} AND ma.status = {(int)Enums.ArticleStatus.Published} AND ma.active = true order by ma.last_update desc;";
            var result = QueryContext<ArticleView>(query).ToList();
            var list = new List<ArticleDTO>();
            foreach (var item in result)
            {
                // With loadImage false every image is an empty string. total_favorites adds
                // min_heart, so 3 stored favorites with a min_heart of 10 are reported as 13.
                list.Add(new ArticleDTO
                {
                    id = item.id,
                    category_id = item.category_id,
                    title = item.title,
                    image = (item.image != null && loadImage) ? "data:image/png;base64," + Convert.ToBase64String(item.image) : "",
                    published_date = item.published_date,
                    min_heart = item.min_heart,
                    article_full_name = item.article_full_name,
                    embed_url = item.embed_url,
                    reward_for_shearing = item.reward_for_shearing,
                    Reward_type_id = item.Reward_type_id,
                    min_view = item.min_view,
                    total_favorites = item.total_favorites + item.min_heart
                });
            }
            return list;
        }
        public List<ArticleDTO> GetArticles(int company_id, int? article_id = null)
        {
            // This joins every attachment with no flag filter, so an article with several
            // attachments appears once per attachment. An article_id keeps only that article.
            string articleFilter = article_id.HasValue ? " AND ma.id = " + article_id.Value : "";
            // A NULL is_deleted counts as not deleted, and only published articles of the company
            // are read.
            string query = $"SELECT ma.id,ma.title,ma.category_id,ma.published_date, ma.min_heart,ma.min_view,mac.file_data image,ma.total_favorites FROM mag_article ma LEFT OUTER JOIN mag_article_attachment mac ON ma.id = mac.article_id WHERE (ma.is_deleted IS NULL OR ma.is_deleted=false) AND ma.company_id = {company_id} AND ma.status={(int)Enums.ArticleStatus.Published}{articleFilter};";
            var result = QueryContext<ArticleView>(query).ToList();
            var list = new List<ArticleDTO>();
            foreach (var item in result)
            {
                // Unlike GetArticlesByCategory, the image is always encoded whenever attachment
                // bytes exist.
                list.Add(new ArticleDTO
                {
                    id = item.id,
                    category_id = item.category_id,
                    title = item.title,
                    image = item.image != null ? "data:image/png;base64," + Convert.ToBase64String(item.image) : "",
                    published_date = item.published_date,
                    min_heart = item.min_heart,
                    min_view = item.min_view,
                    total_favorites = (item.total_favorites + item.min_heart)
                });
            }
            return list;
        }
        public ArticleDetail GetArticleDetailById(int article_id, int companyID , int person_id)
        {
            // is_favorite is true when this person has a row in mag_article_person_favorite for
            // the article, and false otherwise.
            string query = $"SELECT ma.*, CASE WHEN pf.id IS NULL THEN FALSE ELSE TRUE END is_favorite FROM mag_article ma LEFT OUTER JOIN mag_article_person_favorite pf ON (ma.id = pf.article_id AND pf.person_id={person_id}) WHERE ma.id = {article_id} AND ma.company_id = {companyID};";
            var result = QueryContext<ArticleDetail>(query).FirstOrDefault();
            result.min_heart = result.min_heart;
            // The reported total_favorites includes min_heart; for example, 4 stored favorites
            // with a min_heart of 20 give 24.
            result.total_favorites = (result.min_heart + result.total_favorites);


            if (!result.is_auto_publish)
                result.auto_publish_date = null;

            if (!result.is_auto_archive)
                result.auto_archive_date = null;

            // Gets the number of comments and their average rating. With no comments SQL gives a
            // count of 0 and an AVG of NULL.
            string query2 = $"SELECT count(id),AVG(rating) FROM mag_article_comment WHERE article_id = {article_id};";
            var result2 = QueryContext<ArticleRatingAvg>(query2).FirstOrDefault();

            result.Count = result2.count;
            result.Avrage_Count = result2.AVG;
            return result;
        }

        public bool UpdateArticleFavoriteCount(int article_id, int companyID ,int count)
        {
            // The count is added to the stored total, so passing -1 subtracts one. The method
            // returns true no matter how many rows changed.
            string sql = $"UPDATE mag_article SET total_favorites = (total_favorites + {count}) WHERE id = {article_id} AND company_id = {companyID};";
            ExecuteQuery(sql);
            return true;
        }
        public int GetCount(string ids, int persionid)
        {
            try
            {
                int parsedId;
                // Keeps only the comma-separated tokens that parse as integers, so "3, x,7"
                // becomes "3,7".
                string safeIds = string.Join(",", (ids ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => int.TryParse(s, out parsedId)));
                // Counts published, non-deleted articles in those categories that the person has
                // not marked as read in mag_artilce_read.
                string sql = $"Select count(*) from mag_article where category_id in ({safeIds}) and status = {(int)Enums.ArticleStatus.Published} and is_deleted = false and id not in (select article_id from mag_artilce_read where person_id = {persionid} and is_read = true and is_deleted = false);";

                return QueryContext<int>(sql).SingleOrDefault();
            }
            catch(Exception ex)
            {
                // Any failure is logged and reported as a count of 0.
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleRepository:GetCount", "ids");
                return 0;
            }
        }

        public List<Article> Get_Article_To_Publish()
        {
            try
            {
                // Fetches the database's current time as a string; it is written to the log with
                // the query text below.
                string test = QueryContext<string>("select now()").SingleOrDefault();

                // Selects drafts with auto publish turned on whose date has passed. UpsertArticle
                // stored these dates in UTC, so the comparison relies on now() being in that same
                // zone.
                string sql = $"SELECT * FROM mag_article WHERE status = {(int)Enums.ArticleStatus.Draft} AND is_auto_publish = true AND auto_publish_date <= now()";
                ErrorHandler.ErrorLog(sql, "Data:ArticleRepository:Query", "Article Id : " + test);
                return QueryContext<Article>(sql).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleRepository:Get_Article_To_Publish", "Article Id : ");
                return new List<Article>();
            }


        }

        /// <summary>
        /// There is no status filter, so each call returns every row whose archive date has passed,
        /// whatever its current status.
        /// </summary>
        public List<Article> Get_Article_To_Archive()
        {
            string sql = $"SELECT * FROM mag_article WHERE is_auto_archive = true AND auto_archive_date <= now()";
            return QueryContext<Article>(sql).ToList();
        }

        /// <summary>
        /// Sets the status on the object it is given, then saves the whole row through updateSql,
        /// so the object's other fields are written back as they are. Failures are logged and not
        /// rethrown.
        /// </summary>
        public void Update_Scheduled_Article_Status(Article item, int status)
        {
            try
            {
                item.status = status;
                Update(item);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleRepository:Update_Scheduled_Article_Status", "Article Id : " + item.id);
            }
        }

        public Company GetCompanyData(int id)
        {
            // Only name and description are selected, so the other Company fields stay at their
            // defaults.
            string sql = $"SELECT name, description FROM Company WHERE company_id = {id}";

            return QueryContext<Company>(sql).FirstOrDefault();
        }

        public PersonImage GetCompanyImage(int id)
        {
            // Returns the first company_image row for the company, mapped into PersonImage, or
            // null if there is none.
            string sql = $"SELECT * FROM company_image WHERE company_id = {id}";

            return QueryContext<PersonImage>(sql).FirstOrDefault();
        }

        public List<Person> GetAllAdministrativeRoles(int id)
        {
            var roles = string.Empty;
            // Builds a quoted IN list; for example, roles A and B become "('A','B')". If the list
            // is empty, LastIndexOf returns -1 and Remove(-1) throws.
            foreach (string role in ListUtilities.GetMailReceipientsAdministrativeRolesList())
            {
                roles += "'" + role + "',";
            }
            int index = roles.LastIndexOf(',');
            roles = "(" + roles.Remove(index) + ")";

            // A person who holds several matching roles in the company appears once for each of
            // those roles.
            string sql = $"SELECT p.* FROM person p INNER JOIN person_company_role pcr ON pcr.person_id = p.person_id INNER JOIN company_role cr ON pcr.role_id = cr.role_id WHERE cr.code IN {roles} AND pcr.company_id = {id};";

            return QueryContext<Person>(sql).ToList();
        }
    }
}
