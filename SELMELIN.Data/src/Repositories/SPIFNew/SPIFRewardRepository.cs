/*
 * Loads and saves SPIF reward rows in spf_spif_reward_systems through SQL templates that the
 * Dapper base repository uses for generic reads, counts, inserts, updates and deletes. Deleting
 * only sets is_deleted, so rows stay in the table. GetRewards builds a read view for one spif: it
 * loads the non-deleted rewards, then the reward-system and reward-type lookup tables, then each
 * reward's scales. It also fills the display fields with lookup text.
 */
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using SELMELIN.POCOs.SpifNew;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.SPIFNew
{
    public class SPIFRewardRepository : DapperRepository<SPFReward>, ISPIFRewardRepository
    {
        public SPIFRewardRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public SPIFRewardRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// Dapper maps result columns to SPFReward members by name, so a renamed column also needs
        /// the matching property. The {where} and {orderby} tokens are returned unresolved in the
        /// text.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT 
                        id,
	                    spif_id,
	                    reward_system_id,
	                    reward_amount,
	                    for_every_amount,
	                    create_user,
	                    create_date,
	                    last_user,
	                    last_update,
	                    company_id,
	                    is_deleted,
                        reward_type_id,
                        reward_type_comment,
                        forevery_limit
                        FROM spf_spif_reward_systems {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM spf_spif_reward_systems {where} ";
            }
        }

        /// <summary>
        /// id is left out of the column list so the database assigns it, and RETURNING sends back
        /// the stored row, new id included, with the same columns as selectSql.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO spf_spif_reward_systems(
	                        spif_id,
	                        reward_system_id,
	                        reward_amount,
	                        for_every_amount,
	                        create_user,
	                        create_date,
	                        last_user,
	                        last_update,
	                        company_id,
	                        is_deleted,
                            reward_type_id,
                            reward_type_comment,
                            forevery_limit)
                       VALUES (
	                        :spif_id,
	                        :reward_system_id,
	                        :reward_amount,
	                        :for_every_amount,
	                        :create_user,
	                        :create_date,
	                        :last_user,
	                        :last_update,
	                        :company_id,
	                        :is_deleted,
                            :reward_type_id,
                            :reward_type_comment,
                            :forevery_limit)
                       RETURNING 
                            id,
	                        spif_id,
	                        reward_system_id,
	                        reward_amount,
	                        for_every_amount,
	                        create_user,
	                        create_date,
	                        last_user,
	                        last_update,
	                        company_id,
	                        is_deleted,
                            reward_type_id,
                            reward_type_comment,
                            forevery_limit";
            }
        }

        /// <summary>
        /// Every column is overwritten, including create_user and create_date, so the object passed
        /// in must still carry its original creation values or they are replaced.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE spf_spif_reward_systems
							SET 
	                            spif_id=:spif_id,
	                            reward_system_id=:reward_system_id,
	                            reward_amount=:reward_amount,
	                            for_every_amount=:for_every_amount,
	                            create_user=:create_user,
	                            create_date=:create_date,
	                            last_user=:last_user,
	                            last_update=:last_update,
	                            company_id=:company_id,
	                            is_deleted=:is_deleted,
                                reward_type_id=:reward_type_id,
                                reward_type_comment=:reward_type_comment,
                                forevery_limit=:forevery_limit
							WHERE 
                                id = :id
							    RETURNING 
                                id,
	                            spif_id,
	                            reward_system_id,
	                            reward_amount,
	                            for_every_amount,
	                            create_user,
	                            create_date,
	                            last_user,
	                            last_update,
	                            company_id,
	                            is_deleted,
                                reward_type_id,
                                reward_type_comment,
                                forevery_limit";
            }
        }

        /// <summary>
        /// A soft delete keeps the row, and selectSql does not filter on is_deleted, so any query
        /// that must skip deleted rewards adds that condition itself, as GetRewards does.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return @"
                    UPDATE spf_spif_reward_systems SET is_deleted = true WHERE id = :id
                ";
            }
        }

        /// <summary>
        /// This will get all the rewards for a given Spif
        /// </summary>
        public List<SPFReward> GetRewards(int spif_id)
        {
            // Only non-deleted rewards of this spif are read; the SQL has no ORDER BY, so ordering
            // happens in memory below.
            var sql = string.Format(@"select * from spf_spif_reward_systems ssr where ssr.is_deleted =false and spif_id ={0}
                                            ;", spif_id);

            // Orders by create_date in memory; OrderBy is stable, so rewards created at the same
            // moment keep the order the database returned.
            var lst = base.QueryContext<SPFReward>(sql).OrderBy(x=>x.create_date).ToList();

            // Bind the Reward System Description
            var rsList = new List<Generic_DropdownList>();
            // These empty lists are replaced by the query results below before they are read.
            var rewardTypesList = new List<SPFRewardType>();
            
            // Get the Reward System List 
            sql = string.Format(@"SELECT code as value,
                                           description as text,
                                           comments 
                                           FROM
	                                       public.spf_sys_reward_system;");

            // code and description are aliased to value and text so the rows map onto
            // Generic_DropdownList.
            rsList = base.QueryContext<Generic_DropdownList>(sql).ToList();

            sql = string.Format(@"SELECT code,
                                           description,
                                           show_comment 
                                           FROM
	                                       public.spf_sys_reward_type;");

            // The reward type lookup is loaded once and only its show_comment is used, inside the
            // loop below.
            rewardTypesList = base.QueryContext<SPFRewardType>(sql).ToList();

            // Get the Scales By Reward
            List<SPFRewardScale> scalesList = new List<SPFRewardScale>();
            // Runs one scale query per reward, so a spif with 4 rewards costs 3 + 4 = 7 queries in
            // total.
            foreach (var reward in lst)
            {
                // The inner join leaves out scales whose reward_type_id has no row in
                // spf_sys_reward_type. The quoted alias keeps the mixed-case column name that
                // PostgreSQL would otherwise fold to lower case.
                sql = string.Format(@"select s.*, ssrt.description as ""RewardTypeDescription"" from  public.spf_spif_reward_system_scales s 
                                        join public.spf_sys_reward_type ssrt on ssrt.code = s.reward_type_id
                                        where s.spif_reward_system_id ={0} and s.is_deleted =false
                                            ;", reward.id);

                // Scales are sorted by min_value ascending, so the list runs from the lowest band
                // upward.
                scalesList = base.QueryContext<SPFRewardScale>(sql).OrderBy(x=>x.min_value).ToList();

                reward.Scales = scalesList;

                // Get the Description
                reward.RewardSystemDescription = rsList.Where(x => x.value == reward.reward_system_id).FirstOrDefault()?.text ?? "Not Mapped";
                // Both the description and the comments fall back to "Not Mapped" when no lookup
                // row has a value equal to reward_system_id, or when the matched field is null.
                // For example, reward_system_id 9 with no code 9 in the lookup gives "Not Mapped"
                // for both.
                reward.RewardSystemComments = rsList.Where(x => x.value == reward.reward_system_id).FirstOrDefault()?.comments ?? "Not Mapped";
                // If no reward type has a code equal to reward_type_id, the flag is false;
                // otherwise it copies that type's show_comment.
                reward.ShowRewardTypeComment = rewardTypesList.Where(x => x.code == reward.reward_type_id).FirstOrDefault() != null ? rewardTypesList.Where(x => x.code == reward.reward_type_id).FirstOrDefault().show_comment:false;
            }


            // A spif with no non-deleted rewards gives an empty list, but the two lookup queries
            // have still run.
            return lst;
        }
    }
}
