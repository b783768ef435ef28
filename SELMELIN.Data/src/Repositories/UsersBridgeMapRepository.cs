/*
 * Maps rows of import_sync_daily_salesman_role_trans, each pairing a source_category text with a
 * selmelin_role, for the Dapper base repository. It adds two lookups, one by each side of that
 * pair. Rows are soft-deleted through is_deleted, and both lookups skip those rows while treating
 * a NULL flag as not deleted.
 */
using SELMELIN.POCOs.Company;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories
{
    public class UsersBridgeMapRepository : BTInfra.Data.Dapper.DapperRepository<UsersBridgeMapRecord>
    {
        public UsersBridgeMapRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public UsersBridgeMapRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Pages with row_number. The {orderby} token appears both inside OVER() and after
                // the outer query, so it must be a full ORDER BY clause that is valid in both
                // places. page_start and page_end are inclusive 1-based row numbers: 21 and 40
                // return rows 21 to 40, twenty rows.
                return @" SELECT category_id, source_category, selmelin_role, create_date, create_user, last_update, last_user, company_id, is_deleted
							FROM (
								SELECT row_number() over ({orderby}) bt_rownum, * FROM import_sync_daily_salesman_role_trans {where}
							) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby};";
            }

        }
        public override string countSql
        {
            get
            {
                return @"SELECT COUNT(category_id) FROM import_sync_daily_salesman_role_trans {where}; ";
            }
        }
        public override string insertSql
        {
            get
            {
                // last_user is filled from :create_user, so a new row records its creator as the
                // last editor. is_deleted is not set and takes the table default.
                return @"
				INSERT INTO import_sync_daily_salesman_role_trans( source_category, selmelin_role, create_date, create_user, last_update, last_user, company_id)
				VALUES ( :source_category, :selmelin_role, now(), :create_user, now(), :create_user, :company_id)
				RETURNING category_id, source_category, selmelin_role, create_date, create_user, last_update, last_user, company_id, is_deleted;
				";
            }
        }
        public override string updateSql
        {
            get
            {
                // The update can also set is_deleted, so the same call can clear the flag of a
                // soft-deleted row. company_id and the create fields are left untouched.
                return @"
				UPDATE import_sync_daily_salesman_role_trans
				SET source_category= :source_category,
					selmelin_role= :selmelin_role,
					last_update=now(),
					last_user=:last_user,
					is_deleted= :is_deleted
				WHERE category_id= :category_id
				RETURNING category_id, source_category, selmelin_role, create_date, create_user, last_update, last_user, company_id, is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Soft delete that needs last_user on the object as well as category_id, since it
                // stamps the editor and time.
                return @"
                    UPDATE import_sync_daily_salesman_role_trans SET is_deleted=true, last_update= now(), last_user=:last_user where category_id = :category_id;
                ";
            }
        }

        /// <summary>
        /// Fetch user bridge map record by source. We suppose bridge is used (possibly not, i.e. when we have central legacy rewards, single file upload)
        /// </summary>
        /// <param name="source">source category</param>
        /// <returns>Fetched records</returns>
        public List<UsersBridgeMapRecord> GetUserBridgeMapRecordBySource(string source)
        {
            // The input is trimmed, but stored values are compared as stored, so a stored category
            // with surrounding spaces never matches. A null source throws at Trim. Several rows
            // may match.
            string sql = @" SELECT * FROM import_sync_daily_salesman_role_trans
					WHERE source_category=:source_category AND (is_deleted IS NULL OR is_deleted = false);";
            return context.conn.Query<UsersBridgeMapRecord>(sql, new { source_category = source.Trim() }).ToList();
        }
        /// <summary>
        /// Fetch the source values (potentially multiple) from the role
        /// </summary>
        /// <param name="role">role, which should match the selmelin role</param>
        /// <returns>Fetched records</returns>
        public List<UsersBridgeMapRecord> GetUserBridgeMapRecordByRole(string role)
        {
            // Follows the same rules as the source lookup, matched on selmelin_role instead.
            // Several source categories can map to one role, so a list is returned.
            string sql = @" SELECT * FROM import_sync_daily_salesman_role_trans
					WHERE selmelin_role=:selmelin_role AND (is_deleted IS NULL OR is_deleted = false);";

            return context.conn.Query<UsersBridgeMapRecord>(sql, new { selmelin_role = role.Trim() }).ToList();
        }


    }
}
