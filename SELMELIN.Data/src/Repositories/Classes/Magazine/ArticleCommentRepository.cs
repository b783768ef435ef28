/*
 * Reads and writes article comments in mag_article_comment and reads them back through
 * mag_article_comments_view. The overridden SQL properties serve the base repository, while the
 * public methods build their own SQL text with string.Format and pass free text through EscapeSql.
 * GetArticleCommentTree and GetArticleComments each load one flat list of rows with a single
 * query. They then pick the roots (parent_id 0) and attach replies recursively by walking that
 * same list, so no further queries are made per level. GetArticleComments also runs a second query
 * for the comment count and average rating.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Dapper;

using BTInfra.Data.Dapper;
using static SELMELIN.POCOs.Enums;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Helpers;

#endregion

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class ArticleCommentRepository : DapperRepository<SELMELIN.POCOs.Magazine.ArticleComment>
    {

        #region Constructors
        public ArticleCommentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ArticleCommentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }
        #endregion

        #region Sql commands

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,article_id,description,description,display_name,display_image,create_date,create_user,last_update,last_user,company_id,is_deleted, status, parent_id
                        FROM mag_article_comment {where} {orderby};";
            }
        }

        public override string countSql
        {
            get { return @"SELECT count(id) FROM mag_article_comment {where};"; }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update are taken from the database clock with now(), not
                // from the object.
                return @"INSERT INTO mag_article_comment(article_id,description,display_name,display_image,create_date,create_user,last_update,last_user,company_id,is_deleted,status,parent_id)
						VALUES (:article_id,:description,:display_name,:display_image,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:status,:parent_id)
                        RETURNING id,article_id,description,display_name,display_image,create_date,create_user,last_update,last_user,company_id,is_deleted,status,parent_id;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Leaves create_date, create_user and company_id untouched, so a comment keeps its
                // creator and company across edits. last_update is reset to now() on every update.
                return @"UPDATE mag_article_comment 
                            SET article_id=:article_id,
                                description=:description,
                                display_name=:display_name,
                                display_image=:display_image,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted,
                                status=:status,
                                parent_id=:parent_id
                         WHERE id=:id
                            RETURNING id,article_id,description,display_name,display_image,create_date,create_user,last_update,last_user,company_id,is_deleted,status,parent_id;";
            }
        }

        public override string deleteSql
        {
            get { return @"DELETE FROM mag_article_comment WHERE id=:id;"; }
        }
        #endregion Sql Commands

        /// <summary>
        /// Doubles each single quote so the text stays inside a '...' literal, e.g. it's becomes
        /// it''s. Null stays null, which string.Format renders as an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns only the person's own live comments: rows of the view for the company where
        /// is_deleted is false and create_user equals personID.
        /// </summary>
        public List<POCOs.Magazine.ArticleCommentDetail> GetAll(int personID, int companyID)
        {
            var sql = string.Empty;
            sql = string.Format("SELECT * FROM mag_article_comments_view WHERE company_id = '{0}' AND is_deleted = false AND create_user = '{1}'", companyID, personID);
            return QueryContext<POCOs.Magazine.ArticleCommentDetail>(sql).ToList();
        }

        /// <summary>
        /// An id of 0 means a new comment and runs an INSERT with personID as both creator and last
        /// user and companyID as the company. Any other id runs an UPDATE of that row. In both
        /// cases RETURNING * maps the stored row back, and FirstOrDefault gives null when the
        /// UPDATE matches no id.
        /// </summary>
        public ArticleCommentDetail UpsertArticleComment(POCOs.Magazine.ArticleCommentDetail data, int personID, int companyID)
        {
            var sql = string.Empty;

            if (data.id == 0)
            {
                sql = string.Format(@"INSERT INTO mag_article_comment(article_id,description,display_name,create_date,create_user,last_update,last_user,company_id,is_deleted,status,parent_id,rating)
						VALUES ('{0}','{1}','{2}',now(),'{3}',now(),'{4}','{5}','{6}','{7}', '{8}','{9}')
                        RETURNING *;", data.article_id, EscapeSql(data.description), EscapeSql(data.display_name), personID, personID, companyID, data.is_deleted, data.status, data.parent_id, data.rating);
            }
            else
            {
                // Placeholders are positional: {6} is data.id, and {7} and {8} are parent_id and
                // rating, so adding a column means checking the argument order, not the order in
                // the text. company_id is not changed here.
                sql = string.Format(@"UPDATE mag_article_comment 
                            SET article_id='{0}',
                                description='{1}',
                                display_name='{2}',
                               
                                status='{3}',
                                last_update=now(),
                                last_user='{4}',
                                is_deleted='{5}',
                                parent_id='{7}',
                                rating ='{8}'
                         WHERE id='{6}'
                            RETURNING *;", data.article_id, EscapeSql(data.description), EscapeSql(data.display_name), data.status, personID, data.is_deleted, data.id, data.parent_id, data.rating);
            }
            return QueryContext<POCOs.Magazine.ArticleCommentDetail>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Runs one UPDATE per comment, setting only status, last_update and last_user. The rows
        /// each UPDATE returns are read and dropped, so the list handed back is the input exactly
        /// as passed in, not reread from the table.
        /// </summary>
        public List<POCOs.Magazine.ArticleCommentDetail> UpdateCommentStatus(List<POCOs.Magazine.ArticleCommentDetail> data, int personID, int companyID)
        {
            var sql = string.Empty;
            foreach (var comment in data)
            {
                sql = string.Format(@"UPDATE mag_article_comment 
                            SET status = {0},
                                last_update=now(),
                                last_user='{1}'
                            WHERE id='{2}' RETURNING *;", comment.status, personID, comment.id);
                QueryContext<POCOs.Magazine.ArticleCommentDetail>(sql).FirstOrDefault();
            }
            return data;
        }

        public POCOs.Magazine.ArticleCommentTree GetArticleCommentTree(POCOs.Magazine.ArticleCommentSearch search, int companyID)
        {
            var tree = new POCOs.Magazine.ArticleCommentTree() { nodes = new List<ArticleCommentTreeNode>() };

            var sql = string.Empty;
            // Each search field that is non-zero or non-null narrows the query. A zero id, a null
            // date or an empty comment means no filter on that column.
            sql = string.Format("SELECT * FROM mag_article_comments_view WHERE company_id = '{0}' AND is_deleted = false", companyID);
            if (search.articleId != 0)
            {
                sql = sql + " AND article_id = " + search.articleId;
            }
            if (search.userId != 0)
            {
                sql = sql + " AND create_user = " + search.userId;
            }
            if (search.startDate != null)
            {
                sql = sql + " AND create_date >= '" + search.startDate.Value.Date.ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture) + "'";
            }
            if (search.endDate != null)
            {
                // The end date is moved to midnight of the following day and compared with a
                // strict <, so comments from any time on the end day itself are included.
                sql = sql + " AND create_date < '" + search.endDate.Value.Date.AddDays(1).ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture) + "'";
            }
            if (!string.IsNullOrEmpty(search.comment))
            {
                // The column and the search text are both lowercased, and the text is wrapped in %
                // wildcards for a substring match.
                sql = sql + " AND LOWER(description) like '%" + EscapeSql(search.comment.ToLower()) + "%'";
            }
            var comments = QueryContext<ArticleCommentTreeView>(sql).ToList();
            // Only roots are filtered by search.status. Replies are attached by parent_id alone,
            // so a reply with another status still appears, while a reply removed by the SQL
            // filters (for example, one outside the date range) is missing from its branch.
            var first = comments.Where(x => x.parent_id == 0 && x.status == search.status).OrderBy(x => x.create_date).ToList();
            if (first != null && first.Count > 0)
            {
                foreach (var comment in first)
                {
                    tree.nodes.Add(new ArticleCommentTreeNode
                    {
                        id = comment.id,
                        article_id = comment.article_id,
                        display_name = comment.display_name,
                        create_user = comment.create_user,
                        last_user = comment.last_user,
                        create_date = comment.create_date,
                        last_update = comment.last_update,
                        company_id = comment.company_id,
                        is_deleted = comment.is_deleted,
                        display_image = comment.display_image != null ? "data:image/png;base64," + Convert.ToBase64String(comment.display_image) : "",
                        description = comment.description,
                        status = comment.status,
                        article_name = comment.article_name,
                        category_name = comment.category_name,
                        parent_id = comment.parent_id,
                        comment_time = comment.comment_time,
                        children = getChildren(comments, comment.id),

                    });
                }
            }

            return tree;
        }

        /// <summary>
        /// Builds one level of replies under parentId, oldest first, and recurses for each reply.
        /// Every call scans the whole list, and the recursion relies on parent links forming a tree
        /// without cycles in order to end.
        /// </summary>
        private List<ArticleCommentTreeNode> getChildren(List<ArticleCommentTreeView> allComments, int parentId)
        {
            var nodes = new List<ArticleCommentTreeNode>();

            var children = allComments.Where(x => x.parent_id == parentId).OrderBy(x => x.create_date).ToList();
            if (children != null && children.Count > 0)
            {
                foreach (var node in children)
                {
                    nodes.Add(new ArticleCommentTreeNode
                    {
                        id = node.id,
                        article_id = node.article_id,
                        display_name = node.display_name,
                        comment_time = node.comment_time,
                        create_user = node.create_user,
                        last_user = node.last_user,
                        create_date = node.create_date,
                        last_update = node.last_update,
                        company_id = node.company_id,
                        is_deleted = node.is_deleted,
                        status = node.status,
                        article_name = node.article_name,
                        category_name = node.category_name,
                        display_image = node.display_image != null ? "data:image/png;base64," + Convert.ToBase64String(node.display_image) : "",
                        description = node.description,
                        parent_id = node.parent_id,
                        children = getChildren(allComments, node.id)
                    });
                }
            }

            return nodes;
        }
        
        /// <summary>
        /// Builds the public comment listing for one article, or for every article of the company
        /// when article_id is 0. The result holds the roots newest first, each with recursive
        /// replies, plus the ids of everyone who commented and the overall count and average
        /// rating.
        /// </summary>
        public ArticleCommentDTO GetArticleComments(int article_id, int person_id, int companyID)
        {
            var commentDTO = new ArticleCommentDTO() { comments = new List<ArticleCommentNodeDTO>() };

            var sql = string.Empty;
            sql = string.Format("SELECT * FROM mag_article_comments_view WHERE company_id = '{0}' AND is_deleted = false ", companyID, 20);
            if (article_id != 0)
            {
                sql = sql + " AND article_id = " + article_id;
            }
            sql += " ORDER BY comment_time desc";

            
            var comments = QueryContext<ArticleCommentNodeDTO>(sql).ToList();
            // users holds each distinct create_user across all loaded rows, replies included.
            commentDTO.users = comments.GroupBy(a => a.create_user).Select(a => a.Key).ToArray();
            var first = comments.Where(x => x.parent_id == 0).OrderByDescending(x => x.comment_time).ToList();
            string output = null;
            if (first != null && first.Count > 0)
            {
                foreach (var comment in first)
                {
                    // Reset for each root so a comment without an image gets null instead of the
                    // previous comment's image.
                    output = null;
                    // If skin_type has no named SkinType member, ToString yields the number as
                    // text.
                    SkinType skinType = (SkinType)comment.skin_type;
                    string result = skinType.ToString();
                    // When the base64 form of the bytes contains '/', the bytes are sent as a PNG
                    // data URL. Otherwise they are read as ASCII text and used as the image string
                    // unchanged.
                    if (comment.display_image != null) {
                        if (Convert.ToBase64String(comment.display_image).Contains("/"))
                        {
                            output = comment != null && comment.display_image != null ? "data:image/png;base64," + Convert.ToBase64String(comment.display_image) : "";

                        }
                        else {
                            output = System.Text.Encoding.ASCII.GetString(comment.display_image);
                        }
                    }
                    
                    commentDTO.comments.Add(new ArticleCommentNodeDTO
                    {
                        id = comment.id,
                        article_id = comment.article_id,
                        display_name = comment.display_name,
                        create_user = comment.create_user,
                        image = output,
                        description = comment.description,
                        rating = comment.rating,
                        parent_id = comment.parent_id,
                        comment_time = comment.comment_time,
                        skin_type = comment.skin_type,
                        birthdate = comment.birthdate,
                        age = comment.age,
                        Skin_Name = result,
                        comment_relative_time = new RelativeTimeGenerator().GetRelativeTime(comment.comment_time),
                        replies = getReplies(comments, comment.id)
                    });
                    comment.image = output;
                }
            }
            // Counts and averages over the table, not the view, and over all live comments of the
            // article, replies included. An aggregate without GROUP BY returns one row even when
            // nothing matches, so the returned row exists here.
            var sql1 = string.Format("SELECT count(id),AVG(rating) FROM mag_article_comment WHERE article_id = {0} AND company_id = '{1}' AND is_deleted = false;", article_id, companyID);
            var rating = QueryContext<POCOs.Magazine.ArticleRatingAvg>(sql1).FirstOrDefault();
            commentDTO.total_comment_count = rating.count;
            commentDTO.avrage_comment_rating = rating.AVG;
            return commentDTO;
        }

        /// <summary>
        /// Replies are ordered newest first, like roots, but carry no skin, age or rating data.
        /// Their image is always a data URL or an empty string, never the ASCII path used for
        /// roots.
        /// </summary>
        private List<ArticleCommentNodeDTO> getReplies(List<ArticleCommentNodeDTO> allComments, int parentId)
        {
            var nodes = new List<ArticleCommentNodeDTO>();

            var children = allComments.Where(x => x.parent_id == parentId).OrderByDescending(x => x.comment_time).ToList();
            if (children != null && children.Count > 0)
            {
                foreach (var node in children)
                {
                    nodes.Add(new ArticleCommentNodeDTO
                    {
                        id = node.id,
                        article_id = node.article_id,
                        display_name = node.display_name,
                        create_user = node.create_user,
                        image = node.display_image != null ? "data:image/png;base64," + Convert.ToBase64String(node.display_image) : "",
                        description = node.description,
                        parent_id = node.parent_id,
                        comment_time = node.comment_time,
                        comment_relative_time = new RelativeTimeGenerator().GetRelativeTime(node.comment_time),
                        replies = getReplies(allComments, node.id)
                    });
                }
            }

            return nodes;
        }

    }


}
