/*
 * Supplies the SQL text that a generic Dapper repository runs for comments on team wall posts,
 * stored in company_store_wall_post_comment. The read queries carry braced tokens for the filter,
 * order and paging. Insert and update return the whole row, so callers get the values the database
 * sets, such as comment_id and the timestamps.
 */
using Dapper;
using SELMELIN.POCOs;
using System;
using System.Web;

namespace SELMELIN.Data
{
	using SynoTo.Data.Dapper;

	public class TeamWallPostCommentRepo : DapperRepository<TeamWallPostComment>
	{
		public TeamWallPostCommentRepo(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
		{
		}

		public TeamWallPostCommentRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
		{
		}

		/// <summary>
		/// The braced tokens are not SQL and must be replaced before this runs; countSql uses the
		/// same where token, so its total covers the same rows.
		/// </summary>
		public override string selectSql { get { return @" SELECT comment_id, comment, wall_post_id, create_user, create_date, last_user, last_update, company_id, is_deleted FROM company_store_wall_post_comment {where} {orderby} {page_offset} {page_limit} "; } }

		public override string countSql { get { return @" SELECT count(comment_id) FROM company_store_wall_post_comment {where} "; } }

		public override string insertSql { get { return @"INSERT INTO company_store_wall_post_comment( comment, wall_post_id, create_user, create_date,last_user, last_update, company_id, is_deleted)
						VALUES ( :comment, :wall_post_id, :create_user, now(), :last_user, now(), :company_id, :is_deleted)
						RETURNING comment_id, comment, wall_post_id, create_user, create_date, last_user, last_update, company_id, is_deleted;"; } }

		/// <summary>
		/// Only the text, last user, timestamp and is_deleted can change; wall_post_id, company_id
		/// and the create fields stay as inserted.
		/// </summary>
		public override string updateSql { get { return @"UPDATE company_store_wall_post_comment
						SET	comment=:comment,
							last_user=:last_user,
							last_update=now(),
							is_deleted=:is_deleted
						 WHERE comment_id=:comment_id
						 RETURNING comment_id, comment, wall_post_id, create_user, create_date, last_user, last_update, company_id, is_deleted;"; } }

		/// <summary>
		/// Reading this property throws, so deletion here is a matter of setting is_deleted through
		/// update.
		/// </summary>
		public override string deleteSql { get { throw new NotSupportedException(); } }
	}
}
