/*
 * Supplies the SQL text that the Dapper-based repository base runs for loyalty reward items. Reads
 * and counts go through loyalty_reward_item_view, while insert, update and delete write to the
 * loyalty_reward_item table. {where} and {orderby} are tokens left in the text for substitution,
 * not SQL.
 */
using BTInfra.Data.Dapper;
using Dapper;
using log4net;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.Loyalty;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes
{
	public class LoyaltyRewardItemRepository : DapperRepository<LoyaltyRewardItem>
	{
		public LoyaltyRewardItemRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
		{
		}

		public override string selectSql
		{
			get
			{
				return @"SELECT reward_item_id, code, title, description, points_cost, stock_ammount,
								create_user, create_date, last_user, last_update, company_id, is_deleted
								FROM loyalty_reward_item_view {where} {orderby};";
			}
		}

		public override string insertSql
		{
			get
			{
				// Both timestamps come from now() and create_user is also written as last_user, so
				// any dates or last_user set on the entity never reach a new row. RETURNING gives
				// back the stored row, including the generated reward_item_id and the database's
				// is_deleted value.
				return @"INSERT INTO loyalty_reward_item( code, title, description, points_cost, stock_ammount, create_user, create_date, last_user, last_update, company_id)
						VALUES (:code, :title, :description, :points_cost, :stock_ammount, :create_user, now(), :create_user, now(), :company_id)
						RETURNING reward_item_id, code, title, description, points_cost, stock_ammount, create_user, create_date, last_user, last_update, company_id, is_deleted;";
			}
		}

		public override string updateSql
		{
			get
			{
				// create_user, create_date and is_deleted are not in the SET list, so an update
				// keeps the insert-time audit values and does not clear a soft delete.
				return @"UPDATE loyalty_reward_item
						SET code=:code, title=:title, description=:description, points_cost=:points_cost,
							stock_ammount=:stock_ammount, last_user=:last_user, last_update=now(),
							company_id=:company_id
						WHERE reward_item_id=:reward_item_id
						RETURNING reward_item_id, code, title, description, points_cost, stock_ammount, create_user, create_date, last_user, last_update, company_id, is_deleted;";
			}
		}

		/// <summary>
		/// The row stays in loyalty_reward_item, and the statement has no RETURNING clause.
		/// </summary>
		public override string deleteSql
		{
			get
			{
				//UPDATE is_deleted must also be TRUE
				return @"	UPDATE loyalty_reward_item
							SET is_deleted=true,
								last_user=:last_user,
								last_update=now()
							WHERE reward_item_id=:reward_item_id";
			}
		}

		public override string countSql
		{
			get
			{
				// Uses the same view and {where} token as selectSql but no {orderby}, so a total
				// can be taken with the same filter as a listing.
				return @"SELECT count(reward_item_id) FROM loyalty_reward_item_view {where};";
			}
		}
	}
}
