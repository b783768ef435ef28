/*
 * Reads loyalty reward requests from the loyalty_reward_request_view database view through the
 * Dapper repository base. selectSql and countSql give paged and counted query templates, while
 * GetByID fetches one row directly by its id.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using System;
using System.Linq;

namespace SELMELIN.Data
{
	public class LoyaltyRewardRequestViewRepository : DapperRepository<LoyaltyRewardRequestView>
	{
		public LoyaltyRewardRequestViewRepository(string connstr, string providerName, string keyColumn) : base(connstr,
				providerName, keyColumn)
		{
		}

		public override string selectSql
		{
			get
			{
				// The inner query numbers every filtered row by the requested ordering, and the
				// outer WHERE keeps an inclusive range, so page_start 11 and page_end 20 yield ten
				// rows. The ordering is repeated outside because the derived table keeps no order.
				return
					"SELECT reward_request_id, loyalty_id, person_id, username, first_name,\r\n\t\t\t\t\t\t\t     last_name, tin, company_title, balance, contact_number, contact_email, contact_manager,\r\n\t\t\t\t\t\t\t     reward_item_id, description, points_cost, quantity, resolved, resolution_status, create_date,\r\n\t\t\t\t\t\t\t     last_update, company_id\r\n\t\t\t\t\t\tFROM (\r\n\t\t\t\t\t\t\tSELECT row_number() over ({orderby}) bt_rownum, * FROM loyalty_reward_request_view {where}\r\n\t\t\t\t\t\t) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby}";
			}
		}

		public override string insertSql
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public override string updateSql
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public override string deleteSql
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		public override string countSql
		{
			get
			{

				return
						"SELECT count(reward_request_id) FROM loyalty_reward_request_view {where} ";
			}
		}

		public LoyaltyRewardRequestView GetByID(int rewardRequestID)
		{
			string sql = $@"SELECT *
											FROM loyalty_reward_request_view
											WHERE  reward_request_id = {rewardRequestID};";
			// Yields the type's default when no row has that id.
			return this.QueryContext<LoyaltyRewardRequestView>(sql).FirstOrDefault();
		}

	}
}
