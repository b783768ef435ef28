/*
 * Reads team wall posts from the company_store_wall_post_view database view through the Dapper
 * repository base. Besides the select and count templates, two custom methods build their own SQL
 * for one team's posts, newest post id first. Both can filter out deleted posts, and for follow-up
 * pages the second method can also set an upper bound on post id.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public class TeamWallPostViewRepo : DapperRepository<TeamWallPostView>
    {
        public TeamWallPostViewRepo(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TeamWallPostViewRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }



        public override string selectSql
        {
            get
            {
                return @"SELECT post_id, team_id, post_header, post_body, post_source_media, media_post_url, media_post_id, media_post_date, post_rating, create_user, create_user_description, create_date, last_user, last_user_description, last_update, company_id, is_deleted
							FROM company_store_wall_post_view {where} {orderby} {page_offset} {page_limit} ";
            }
        }
        public override string countSql
        {
            get
            {

                return 
                        @" SELECT count(post_id) FROM company_store_wall_post_view {where} ";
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
        #region custom methods. do not delete this line
        
        public List<TeamWallPostView> GetTeamWallPosts(int teamID, int offset = 0, int limit = 15, bool includeDeleted = false)
        {


            // The $ string fills only brace holes, so [DeletedQuery] survives as a literal marker
            // that is swapped out below. With the defaults the query skips nothing and returns up
            // to 15 posts.
            var sql = $"SELECT * FROM company_store_wall_post_view WHERE team_id={teamID} [DeletedQuery] ORDER BY post_id desc OFFSET {offset} LIMIT {limit}";
            if (includeDeleted)
            {
                sql = sql.Replace("[DeletedQuery]", "");
            }
            else
            {
                // Keeps only rows with is_deleted false unless includeDeleted is set.
                sql = sql.Replace("[DeletedQuery]", $"AND is_deleted=false");
            }
            return QueryContext<TeamWallPostView>(sql).ToList();
        }

        public List<TeamWallPostView> GetMoreTeamWallPosts(int teamID, int offset = 0, int limit = 15, int headPostID = 0, bool includeDeleted = false)
        {


            var sql = $@"SELECT * 
										FROM company_store_wall_post_view 
										WHERE team_id={teamID} [HeadPostID]  [DeletedQuery] ORDER BY post_id desc OFFSET {offset} LIMIT {limit};";
            // A headPostID of 0 means no bound. Otherwise posts with ids above it are left out, so
            // with headPostID 120 and offset 15 the query skips the 15 highest ids at or below
            // 120, and rows above that id cannot shift the window.
            if (headPostID == 0)
            {
                sql = sql.Replace("[HeadPostID]", "");
            }
            else
            {
                sql = sql.Replace("[HeadPostID]", $"AND post_id <= {headPostID} ");
            }
            if (includeDeleted)
            {
                sql = sql.Replace("[DeletedQuery]", "");
            }
            else
            {
                sql = sql.Replace("[DeletedQuery]", $"AND is_deleted=false");
            }
            return QueryContext<TeamWallPostView>(sql).ToList();
        }
        #endregion
    }
}
