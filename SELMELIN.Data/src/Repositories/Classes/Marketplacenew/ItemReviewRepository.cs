/*
 * Reads and writes item reviews and star ratings in marketplace_item_reviews, building on a
 * Dapper-based generic repository that supplies Insert, Update, QueryContext and ExecuteQuery. The
 * overridden SQL properties give the base class its statements for ItemReviews rows, with {where},
 * {orderby} and paging placeholders in the text. Most custom methods instead build their own SQL
 * text and run it through QueryContext or ExecuteQuery. Review listings join each review to its
 * item's title, the author's person row and an optional person image, and return either a paging
 * envelope or a plain list. Writes stamp company, creator and updater from the caller's ids, and
 * Deletereview only flags rows as deleted.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.MarketplaceNew;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace SELMELIN.Data.Repositories.Classes.Marketplacenew
{
    /// <summary>
    /// ItemReviews is the row type used by the base Insert and Update. ItemReviews_Detail,
    /// ItemReviews_DetailNodeDTO and itemReviewDTO are the shapes read and returned by the custom
    /// methods.
    /// </summary>
    public class ItemReviewRepository : DapperRepository<ItemReviews>
    {
        /// <summary>
        /// Passes the connection string, provider name and key column name unchanged to the base
        /// repository.
        /// </summary>
        public ItemReviewRepository(
            string connstr,
            string providerName,
            string keyColumn
        ) : base(connstr, providerName, keyColumn) { }

        /// <summary>
        /// Builds the repository over an existing DapperContext, with the key column name passed
        /// through.
        /// </summary>
        public ItemReviewRepository(
            DapperContext ctx,
            string keyColumn
        ) : base(ctx, keyColumn) { }

        /// <summary>
        /// Unlike the count statement below, the select also has offset and limit placeholders, so
        /// both share one filter but only the select is paged.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM marketplace_item_reviews {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM marketplace_item_reviews {where};";
            }
        }
        public override string insertSql
        {
            get
            {

                // create_date and last_update come from the database's now() rather than from
                // parameters, so the times UpsertItemReview puts on the entity are not the stored
                // ones. RETURNING * hands back the saved row, including its generated id.
                return @"INSERT INTO marketplace_item_reviews(item_id,description,display_name,create_date,create_user,last_update,last_user,company_id,is_deleted,status,parent_id,rating)
						VALUES (:item_id,:description,:display_name,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:status,:parent_id,:rating)
                        RETURNING *;";
            }
        }
        public override string updateSql
        {
            get
            {
                // Writes the listed columns from the same-named properties of the entity and
                // matches the row by id. Only the columns named in RETURNING come back to the
                // caller.
                return @"UPDATE marketplace_item_reviews 
                            SET code=:code,description=:description,vat=:vat,rating=:rating,last_update=:last_update,last_user=:last_user,date_from=:date_from,date_to=:date_to,IsActive=:IsActive
                         WHERE id=:id
                            RETURNING id,code,description,vat,rating,create_date,create_user,last_update,last_user,company_id,is_deleted,date_from,date_to,IsActive;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Removes the row physically, whereas Deletereview keeps it and sets is_deleted.
                return @"DELETE FROM marketplace_item_reviews WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 marks a new review: company, creator, updater, timestamps and is_deleted =
        /// false are stamped, and the row goes through the base Insert. Any other id goes to the
        /// base Update with only last_update and last_user refreshed, so company and creator stay
        /// as the caller sent them. Both paths convert the detail into an ItemReviews and wrap the
        /// row that comes back in a new detail.
        /// </summary>
        public ItemReviews_Detail UpsertItemReview(ItemReviews_Detail data, int personID, int companyID)
        {

            ItemReviews detail = new ItemReviews();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                detail = Insert(new ItemReviews(data));
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detail = Update(new ItemReviews(data));
            }

            return new ItemReviews_Detail(detail);
        }

        public object GetAllItemReview(PagingQuery Paging,int item_id, int companyID)
        {
            try
            {
                List<ItemReviews_DetailNodeDTO> ItemReviews_DetailNodeDTO = new List<ItemReviews_DetailNodeDTO>();
                List<ItemReviews_DetailNodeDTO> ItemReviews_DetailNodeDTOGrid = new List<ItemReviews_DetailNodeDTO>();

                // Despite its name, this holds the row offset, not a page number. With pageSize
                // "10" and pageIndex "3" it is 10 * (3 - 1) = 20, so rows 21 to 30 are read, and
                // page 1 gives offset 0.
                int pageIndex = Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1);
                int pageSize = Convert.ToInt32(Paging.pageSize);

                long totalRecordCount = 0;
               
                // For an item_id of 0 or below no query runs: the list stays empty, the total
                // stays 0 and the envelope reports 0 pages.
                if (item_id > 0)
                {
                    // When the review's display_name is an empty string, the author's first_name
                    // is shown instead. The left join keeps reviews whose author has no image, and
                    // image is then null. This list query has no ORDER BY, while the count query
                    // below sorts by id descending.
                    var listquery = string.Format(@"SELECT  CASE WHEN c.display_name::text = ''::text THEN p.first_name ELSE c.display_name END AS display_name,p.city as city, c.item_id,c.comment_time,c.description,c.rating,pi.image, mim.title as item_name FROM marketplace_item_reviews c INNER JOIN marketplace_item_master mim ON mim.id = c.item_id JOIN person p ON p.person_id = c.create_user left JOIN person_image pi ON pi.person_id = c.create_user WHERE c.is_deleted = false and item_id = {0} OFFSET {1} LIMIT {2};", item_id, pageIndex, pageSize);
                    // The total comes from fetching every matching row and counting them in memory
                    // with Count(), not from a SQL count.
                    var countquery = string.Format(@"SELECT  CASE WHEN c.display_name::text = ''::text THEN p.first_name ELSE c.display_name END AS display_name, p.city as city, c.item_id, c.comment_time, c.description, c.rating, pi.image, mim.title as item_name FROM marketplace_item_reviews c INNER JOIN marketplace_item_master mim ON mim.id = c.item_id JOIN person p ON p.person_id = c.create_user left JOIN person_image pi ON pi.person_id = c.create_user WHERE c.is_deleted = false and item_id = " + item_id + " order by c.id desc ; ");
                    ItemReviews_DetailNodeDTOGrid = QueryContext<ItemReviews_DetailNodeDTO>(listquery).ToList();
                    totalRecordCount = QueryContext<ItemReviews_DetailNodeDTO>(countquery).Count();
                    
                    
                }
                // Each row is copied into a fresh DTO: display_name moves to person_name, and the
                // image bytes become a PNG data URI, or "" when there is no image.
                foreach (var item in ItemReviews_DetailNodeDTOGrid)
                {

                    ItemReviews_DetailNodeDTO.Add(new ItemReviews_DetailNodeDTO
                    {
                        item_id = item.item_id,
                        person_name = item.display_name,
                        city = item.city,
                        comment_time = item.comment_time,
                        description = item.description,
                        rating = item.rating,
                        item_name = item.item_name,
                        person_image = item.image != null ? "data:image/png;base64," + Convert.ToBase64String(item.image) : ""


                    });

                }


                // Ceiling division gives the number of pages. With 25 reviews and page size 10:
                // (25 + 10 - 1) / 10 = 3, and 0 reviews give 0. A page size of "0" makes this
                // division throw, and the catch below turns that into a null result.
                var countPaging = (totalRecordCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
                // result is the page count, TotalCount the number of matching reviews, and Data
                // only the current page.
                return new
                {
                    result = countPaging,
                    TotalCount = totalRecordCount,
                    Data = ItemReviews_DetailNodeDTO
                };
            }
            catch (Exception ex)
            {
                // Any failure, including parse errors in the paging strings, is logged with the
                // item id and yields null instead of an envelope.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ItemReviewRepository:GetItemReviewdata", "item_id: " + item_id);

                return null;
            }

        }

        /// <summary>
        /// Same flow and envelope as GetAllItemReview, but reviews with rating 0 are excluded from
        /// both the page and the total. This means only reviews that carry a star rating are
        /// listed.
        /// </summary>
        public object GetAllItemRating(PagingQuery Paging, int item_id, int companyID)
        {
            try
            {
                List<ItemReviews_DetailNodeDTO> ItemReviews_DetailNodeDTO = new List<ItemReviews_DetailNodeDTO>();
                List<ItemReviews_DetailNodeDTO> ItemReviews_DetailNodeDTOGrid = new List<ItemReviews_DetailNodeDTO>();

                int pageIndex = Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1);
                int pageSize = Convert.ToInt32(Paging.pageSize);

                long totalRecordCount = 0;

                if (item_id > 0)
                {
                    var listquery = string.Format(@"SELECT  CASE WHEN c.display_name::text = ''::text THEN p.first_name ELSE c.display_name END AS display_name,p.city as city, c.item_id,c.comment_time,c.description,c.rating,pi.image, mim.title as item_name FROM marketplace_item_reviews c INNER JOIN marketplace_item_master mim ON mim.id = c.item_id JOIN person p ON p.person_id = c.create_user left JOIN person_image pi ON pi.person_id = c.create_user WHERE c.is_deleted = false and c.rating !=0 and item_id = {0} OFFSET {1} LIMIT {2};", item_id, pageIndex, pageSize);
                    var countquery = string.Format(@"SELECT  CASE WHEN c.display_name::text = ''::text THEN p.first_name ELSE c.display_name END AS display_name,p.city as city, c.item_id,c.comment_time,c.description,c.rating,pi.image, mim.title as item_name FROM marketplace_item_reviews c INNER JOIN marketplace_item_master mim ON mim.id = c.item_id JOIN person p ON p.person_id = c.create_user left JOIN person_image pi ON pi.person_id = c.create_user WHERE c.is_deleted = false and c.rating !=0 and item_id = " + item_id + " order by c.id desc ;");
                    ItemReviews_DetailNodeDTOGrid = QueryContext<ItemReviews_DetailNodeDTO>(listquery).ToList();
                    totalRecordCount = QueryContext<ItemReviews_DetailNodeDTO>(countquery).Count();


                }
                foreach (var item in ItemReviews_DetailNodeDTOGrid)
                {

                    ItemReviews_DetailNodeDTO.Add(new ItemReviews_DetailNodeDTO
                    {
                        item_id = item.item_id,
                        person_name = item.display_name,
                        city = item.city,
                        comment_time = item.comment_time,
                        description = item.description,
                        rating= item.rating,
                        item_name = item.item_name,
                        person_image = item.image != null ? "data:image/png;base64," + Convert.ToBase64String(item.image) : ""


                    });

                }


                var countPaging = (totalRecordCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
                return new
                {
                    result = countPaging,
                    TotalCount = totalRecordCount,
                    Data = ItemReviews_DetailNodeDTO
                };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ItemReviewRepository:GetItemReviewdata", "item_id: " + item_id);

                return null;
            }

        }

        /// <summary>
        /// Builds the same join but orders by id descending before OFFSET/LIMIT, so page 1 holds
        /// the newest reviews. Rows are returned as queried, without the person_name or image
        /// data-URI remapping done by the other list methods. There is no try/catch, so query or
        /// parse errors reach the caller. Only item_id 0 skips the queries; a negative id still
        /// runs them.
        /// </summary>
        public object GetAllItemReviewbyPegi(PagingQuery Paging, int item_id,int company_id)
        {
            List<ItemReviews_DetailNodeDTO> ItemReviews_DetailNodeDTO = new List<ItemReviews_DetailNodeDTO>();

            int pageIndex = Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1);
            int pageSize = Convert.ToInt32(Paging.pageSize);

            int totalRecordCount = 0;
            var listquery = string.Concat(@"SELECT  CASE WHEN c.display_name::text = ''::text THEN p.first_name ELSE c.display_name END AS display_name,p.city as city, c.item_id,c.comment_time,c.description,c.rating,pi.image, mim.title as item_name FROM marketplace_item_reviews c INNER JOIN marketplace_item_master mim ON mim.id = c.item_id JOIN person p ON p.person_id = c.create_user left JOIN person_image pi ON pi.person_id = c.create_user WHERE c.is_deleted = false and item_id = ", item_id, " order by c.id desc OFFSET ", pageIndex, " LIMIT ", pageSize, ";");
            var countquery = string.Concat(@"SELECT  CASE WHEN c.display_name::text = ''::text THEN p.first_name ELSE c.display_name END AS display_name,p.city as city, c.item_id,c.comment_time,c.description,c.rating,pi.image, mim.title as item_name FROM marketplace_item_reviews c INNER JOIN marketplace_item_master mim ON mim.id = c.item_id JOIN person p ON p.person_id = c.create_user left JOIN person_image pi ON pi.person_id = c.create_user WHERE c.is_deleted = false and item_id = ", item_id, " order by c.id desc ;");
            if (item_id != 0)
            {
                ItemReviews_DetailNodeDTO = QueryContext<ItemReviews_DetailNodeDTO>(listquery).ToList();
                totalRecordCount = QueryContext<ItemReviews_DetailNodeDTO>(countquery).Count();
            }
            var countPaging = (totalRecordCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new
            {
                result = countPaging,
                TotalCount = totalRecordCount,
                Data = ItemReviews_DetailNodeDTO
            };
        }

        /// <summary>
        /// Soft delete: the row keeps existing with is_deleted = true, which every listing and
        /// rating query here filters out. An id of 0 runs nothing, and the id is returned whether
        /// or not a row matched.
        /// </summary>
        public int Deletereview(int id)
        {
            string strsql = string.Empty;
            if (id != 0)
            {
                strsql = string.Format(@"UPDATE marketplace_item_reviews SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(strsql);

            }
            return id;


        }

        /// <summary>
        /// Sets active = false on every review written by that person, not on a single review. A
        /// create_user of 0 runs nothing, and the argument is returned unchanged.
        /// </summary>
        public int UpdateItemReview(int create_user)
        {
            string strsql = string.Empty;
            if (create_user != 0)
            {
                strsql = string.Format(@"UPDATE marketplace_item_reviews SET active = false WHERE create_user = {0};", create_user);
                ExecuteQuery(strsql);

            }
            return create_user;
        }

        /// <summary>
        /// skip and take are raw row counts rather than a page number and size, e.g. skip 20 and
        /// take 10 return the 21st to 30th newest reviews. It returns an empty list for item_id of
        /// 0 or below, and null after a logged exception.
        /// </summary>
        public List<ItemReviews_DetailNodeDTO> GetItemReviewdata(int item_id, int companyID, int skip, int take)
        {
            try
            {
                List<ItemReviews_DetailNodeDTO> ItemReviews_DetailNodeDTO = new List<ItemReviews_DetailNodeDTO>();
                List<ItemReviews_DetailNodeDTO> ItemReviews_DetailNodeDTOGrid = new List<ItemReviews_DetailNodeDTO>();
                if (item_id > 0)
                {
                    var listquery = string.Concat(
                        "SELECT  CASE WHEN c.display_name::text = ''::text THEN p.first_name ELSE c.display_name END AS display_name,p.city as city, c.item_id,c.comment_time,c.description,c.rating,pi.image, mim.title as item_name FROM marketplace_item_reviews c INNER JOIN marketplace_item_master mim ON mim.id = c.item_id JOIN person p ON p.person_id = c.create_user left JOIN person_image pi ON pi.person_id = c.create_user WHERE c.is_deleted = false and item_id = ", item_id, " order by c.id desc OFFSET ", skip, " ROWS  FETCH NEXT ", take, " ROWS ONLY;"
                        );
                     
                    ItemReviews_DetailNodeDTOGrid = QueryContext<ItemReviews_DetailNodeDTO>(listquery).ToList();
                }
                foreach (var item in ItemReviews_DetailNodeDTOGrid)
                {
                    // With no image, person_image stays null here, where the paged methods use "".
                    string p_img = null;
                    if (item.image != null)
                    {
                        // The image column is read two ways. If the Base64 form of the bytes
                        // contains "/", the bytes are treated as binary and wrapped in a PNG data
                        // URI. Otherwise they are decoded as ASCII, on the assumption that the
                        // column already stores the image as text.
                        if (Convert.ToBase64String(item.image).Contains("/"))
                        {
                            p_img = item != null && item.image != null ? "data:image/png;base64," + Convert.ToBase64String(item.image) : "";
                        }
                        else
                        {

                            p_img = Encoding.ASCII.GetString(item.image);
                        }
                    }
                    ItemReviews_DetailNodeDTO.Add(new ItemReviews_DetailNodeDTO
                    {
                        item_id = item.item_id,
                        person_name = item.display_name,
                        city = item.city,
                        comment_time = item.comment_time,
                        description = item.description,
                        rating = item.rating,
                        item_name = item.item_name,
                        person_image = p_img


                    });

                }
                return ItemReviews_DetailNodeDTO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ItemReviewRepository:GetItemReviewdata", "item_id: " + item_id);

                return null;
            }
            
        }
        /// <summary>
        /// Returns the number of non-deleted reviews for the item and their average rating. The
        /// unaliased aggregate columns must match the Count and AVG properties of itemReviewDTO. An
        /// item_id of 0 or below, or an exception, gives null.
        /// </summary>
        public itemReviewDTO GetItemReviescount(int item_id, int companyID)
        {
            try
            {
                itemReviewDTO ItemReviewDTO = new itemReviewDTO();
                var strsql = string.Empty;
                if (item_id > 0)
                {
                    strsql = string.Format(@"SELECT count(id),AVG(rating) FROM marketplace_item_reviews WHERE is_deleted = false and  item_id = {0};", item_id);
                    var rating = QueryContext<itemReviewDTO>(strsql).FirstOrDefault();
                    ItemReviewDTO.Count = rating.Count;
                    ItemReviewDTO.AVG = rating.AVG;
                    return ItemReviewDTO;
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ItemReviewRepository:GetItemReviewdata", "item_id: " + item_id);

                return null;
            }
            
        }


        /// <summary>
        /// Saves one review and then returns only the item's refreshed review count and average
        /// rating, not the saved row. The SQL is built as text: every value is wrapped in single
        /// quotes, and the text fields pass through EscapeSqlText first. An id of 0 inserts with
        /// personID as both creator and last user and companyID as the company. Any other id
        /// overwrites item, text, rating, status, deleted flag and parent but leaves company and
        /// creator as stored.
        /// </summary>
        public itemReviewDTO UpsertItemCommentAndRating(ItemReviews_Detail data, int personID, int companyID)
        {
            var strsql = string.Empty;
            var strsql1 = string.Empty;
            var strsql2 = string.Empty;
            itemReviewDTO ItemReviewDTO = new itemReviewDTO();

            if (data.id == 0)
            {
                // is_deleted and status come from data as given, so a new review is not forced to
                // be undeleted here as it is in UpsertItemReview.
                strsql = string.Format(@"INSERT INTO marketplace_item_reviews(item_id,description,display_name,create_date,create_user,last_update,last_user,company_id,is_deleted,status,parent_id,rating)
						VALUES ('{0}','{1}','{2}',now(),'{3}',now(),'{4}','{5}','{6}','{7}', '{8}','{9}')
                        RETURNING *;",
                                        data.item_id,
                                        EscapeSqlText(data.description),
                                        EscapeSqlText(data.display_name),
                                        personID,
                                        personID,
                                        companyID,
                                        data.is_deleted,
                                        EscapeSqlText(data.status),
                                        data.parent_id,
                                        data.rating
                                       );
            }
            else
            {
                // Placeholder numbers follow argument positions, not the order of the SET list:
                // {8} is rating, {6} is the id in WHERE and {7} is parent_id.
                strsql = string.Format(@"UPDATE marketplace_item_reviews 
                            SET item_id='{0}',
                                description='{1}',
                                display_name='{2}',
                               
                                rating='{8}',
                                status='{3}',
                                last_update=now(),
                                last_user='{4}',
                                is_deleted='{5}',
                                parent_id='{7}'
                         WHERE id='{6}'
                            RETURNING *;",
                            data.item_id,
                            EscapeSqlText(data.description),
                            EscapeSqlText(data.display_name),
                            EscapeSqlText(data.status),
                            personID,
                            data.is_deleted,
                            data.id,
                            data.parent_id,
                            data.rating

                            );
            }
            var company = QueryContext<ItemReviews_Detail>(strsql).FirstOrDefault();

            // The statistics are read after the write and use data.item_id, so they already
            // include the review just saved, unless that review was saved with is_deleted true.
            strsql1 = string.Format(@"SELECT count(id),AVG(rating) FROM marketplace_item_reviews WHERE is_deleted = false and item_id = {0};", data.item_id);
            var rating = QueryContext<itemReviewDTO>(strsql1).FirstOrDefault();
            ItemReviewDTO.Count = rating.Count;
            ItemReviewDTO.AVG = rating.AVG;
            return ItemReviewDTO;

        }

        /// <summary>
        /// Converts the value to text and doubles each single quote, so "it's" becomes "it''s" and
        /// stays inside the quoted SQL literal it is put into.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            var text = Convert.ToString(value);
            return text == null ? null : text.Replace("'", "''");
        }


    }

}
