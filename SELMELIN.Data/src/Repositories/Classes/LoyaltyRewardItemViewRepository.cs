/*
 * Serves loyalty reward items as a read-only, paged query over loyalty_reward_item_view. Rows are
 * numbered with row_number() over the requested ordering and cut to the page bounds, and the count
 * template gives the filtered total. The write templates throw NotSupportedException, so this
 * repository only reads.
 */
using System;
using SELMELIN.POCOs;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.Loyalty;

namespace SELMELIN.Data.Repositories.Classes
{
	public class LoyaltyRewardItemViewRepository : DapperRepository<LoyaltyRewardItemView>
	{
		public LoyaltyRewardItemViewRepository(string connstr, string providerName, string keyColumn)
			: base(connstr, providerName, keyColumn) { }
		public override string selectSql
		{
			get
			{
				// The page bounds are inclusive (start 1 and end 25 give the first 25 rows), and
				// {orderby} is repeated outside because the subquery's order does not carry to the
				// outer result.
				return @"
						SELECT reward_item_id, code, title, description, points_cost, stock_ammount, create_user, create_user_description, create_date, last_user, last_user_description, last_update, company_id
						FROM (
							SELECT row_number() over ({orderby}) bt_rownum, * FROM loyalty_reward_item_view {where}
						) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby}";
			}
		}
		public override string insertSql
		{
			get
			{
                throw new NotSupportedException();
			}
		}
		public override string updateSql
		{
			get
			{
                throw new NotSupportedException();
			}
		}
		public override string deleteSql
		{
			get
			{
                throw new NotSupportedException();
			}
		}
		public override string countSql
		{
			get
			{
                // Shares the select's {where}, so the count matches the rows being paged.
                return @"SELECT count(reward_item_id) FROM loyalty_reward_item_view {where};";
			}
		}
	}
}
