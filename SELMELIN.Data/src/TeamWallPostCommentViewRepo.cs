/*
 * Reads wall post comments from the company_store_wall_post_comment_view database view through the
 * Dapper repository base, supplying a paged select template and a matching count template.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public class TeamWallPostCommentViewRepo : DapperRepository<TeamWallPostCommentView>
    {
        public TeamWallPostCommentViewRepo(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        /// <summary>
        /// Lets this repository run on an existing DapperContext instead of one built from a
        /// connection string.
        /// </summary>
        public TeamWallPostCommentViewRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // Paging here uses offset and limit placeholders rather than row numbering. The
                // braces stay literal text because the string is verbatim, not interpolated.
                return @" SELECT comment_id, comment, wall_post_id, create_user, create_user_description, create_date, last_user, last_user_description, last_update, company_id, is_deleted
							FROM company_store_wall_post_comment_view {where} {orderby} {page_offset} {page_limit} ";
            }
        }
        public override string countSql
        {
            get
            {

                // Uses the same view and where placeholder as selectSql, so the total matches the
                // filtered rows.
                return
                        @" SELECT count(comment_id) FROM company_store_wall_post_comment_view {where} ";
            }
        }

        public override string insertSql
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        public override string updateSql
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        public override string deleteSql
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }
    }
}
