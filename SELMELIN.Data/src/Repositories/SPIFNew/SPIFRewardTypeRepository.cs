/*
 * Maps the spf_sys_reward_type lookup table for the Dapper base repository by supplying its
 * select, count, insert, update and delete SQL text. Each row carries a code, a description, a
 * display order, a show_comment flag and a small icon path and color.
 */
using BTInfra;
using BTInfra.Data;
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.Data.Entity;
using Npgsql;
using NpgsqlTypes;
using SELMELIN.Utilities;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.SpifNew;

namespace SELMELIN.Data.Repositories.SPIFNew
{
    public class SPIFRewardTypeRepository : DapperRepository<SPFRewardType>, ISPIFRewardTypeRepository
    {
        public SPIFRewardTypeRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public SPIFRewardTypeRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // order is double-quoted because ORDER is a reserved SQL word and the statement
                // would not parse without the quotes. Inside the C# verbatim string the quotes are
                // doubled. The {where} and {orderby} tokens must be replaced before the text runs.
                return @"SELECT 
                        id,
	                    code,
	                    description,
                        ""order"",
                        show_comment,
                        icon_small_path,
                        icon_small_color
                        FROM spf_sys_reward_type {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                // Counts ids under the same {where} token as selectSql, so the count follows the
                // same filter.
                return @"SELECT count(id) FROM spf_sys_reward_type {where} ";
            }
        }

        public override string insertSql
        {
            get
            {
                // id is generated by the database and returned with the other columns through
                // RETURNING, so the caller receives the stored row. The :order parameter needs no
                // quotes; only the column name clashes with the keyword.
                return @"INSERT INTO spf_sys_reward_type(
	                        code,
                            description,
                            ""order"",
                            show_comment,
                            icon_small_path,
                            icon_small_color)
                       VALUES (
	                        :code,
	                        :description,
	                        :order,
	                        :show_comment,
                            :icon_small_path,
                            :icon_small_color)
                       RETURNING 
                            id,
                            code,
	                        description,
	                        ""order"",
	                        show_comment,
                            icon_small_path,
                            icon_small_color";

            }
        }


        public override string updateSql
        {
            get
            {
                // Rewrites all editable columns of the row with the matching id and returns the
                // stored row. Properties left null on the object overwrite the existing values
                // with NULL, because Dapper binds null as DBNull.
                return @"UPDATE spf_sys_reward_type
							SET 
	                            code=:code,
	                            description=:description,
	                            ""order""=:order,
	                            show_comment=:show_comment,
                                icon_small_path=:icon_small_path,
                                icon_small_color=:icon_small_color
							WHERE 
                                id = :id
							    RETURNING 
                                id,
	                            code,
	                            description,
	                            ""order"",
	                            show_comment,
                            icon_small_path,
                            icon_small_color";

            }
        }

        public override string deleteSql
        {
            get
            {
                return @"";
            }
        }
    }

}
