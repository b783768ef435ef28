/*
 * Supplies the SQL that a generic Dapper repository runs for team wall posts in
 * company_store_wall_post, and adds a direct delete by flag. A post can carry data from an outside
 * media source (URL, id, date) and a rating. Insert always stores is_deleted as false, and like
 * update it returns the whole row. DeleteTeamWallPost sets the flag instead of removing the row.
 */
using Dapper;
using SELMELIN.POCOs;
using System;
using System.Web;

namespace SELMELIN.Data
{
	using SynoTo.Data.Dapper;

	public class TeamWallPostRepo : DapperRepository<TeamWallPost>
	{
		public TeamWallPostRepo(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
		{
		}

		public TeamWallPostRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
		{
		}

		public override string selectSql { get { return @"SELECT post_id, team_id, post_header, post_body, post_source_media, media_post_url, media_post_id, media_post_date, post_rating,  create_user, create_date, last_user, last_update, company_id, is_deleted FROM company_store_wall_post {where} {orderby} {page_offset} {page_limit} "; } }

		public override string countSql { get { return @" SELECT count(post_id) FROM company_store_wall_post {where} "; } }

		/// <summary>
		/// Dapper maps returned columns by name, so listing team_id before post_id does no harm;
		/// create_date and last_update come from the server's now().
		/// </summary>
		public override string insertSql { get { return @" INSERT INTO company_store_wall_post( team_id, post_header, post_body, post_source_media, media_post_url, media_post_id, media_post_date, post_rating, create_user, create_date, last_user, last_update, company_id, is_deleted)
							VALUES ( :team_id, :post_header, :post_body, :post_source_media, :media_post_url, :media_post_id, :media_post_date, :post_rating, :create_user, now(), :last_user, now(), :company_id, false)
							RETURNING team_id, post_id, post_header, post_body, post_source_media, media_post_url, media_post_id, media_post_date, post_rating, create_user, create_date, last_user, last_update, company_id, is_deleted;"; } }

		/// <summary>
		/// team_id, create_user and create_date are not in the SET list, so this statement cannot
		/// move a post to another team.
		/// </summary>
		public override string updateSql { get { return @"UPDATE company_store_wall_post
						  SET post_header = :post_header,
								post_body = :post_body,
								post_source_media = :post_source_media,
								media_post_url= :media_post_url,
								media_post_id= :media_post_id,
								media_post_date= :media_post_date,
								post_rating= :post_rating,
								last_user = :last_user,
								last_update = now(),
								company_id = :company_id,
								is_deleted = :is_deleted
						WHERE post_id=:post_id
						RETURNING team_id, post_id, post_header, post_body, post_source_media, media_post_url, media_post_id, media_post_date, post_rating, create_user, create_date, last_user, last_update, company_id, is_deleted;"; } }

		public override string deleteSql { get { throw new NotSupportedException(); } }

		/// <summary>
		/// Returns true only when ExecuteQuery reports 1, so an unknown post_id gives false.
		/// </summary>
		public bool DeleteTeamWallPost(int postID, int personID)
		{
			// This local hides the updateSql property; both ids are ints, so the formatted text
			// holds only digits.
			string updateSql = String.Format(@"UPDATE company_store_wall_post
											SET is_deleted=true,
												last_update=now(),
												last_user={1}
											WHERE post_id={0};", postID, personID);
			return ExecuteQuery(updateSql) == 1;
		}
	}
}
