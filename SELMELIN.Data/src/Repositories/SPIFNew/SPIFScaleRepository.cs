/*
 * Loads and saves reward scale rows in spf_spif_reward_system_scales, each tied to a reward row
 * through spif_reward_system_id, using SQL templates for the Dapper base repository's generic
 * operations. Deletes are soft: is_deleted is set and the row stays. GetScalesByRewardId reads a
 * reward's live scales and checks them against both the spif and the company of
 * CurrentProfile.LoginUser. DeleteScales soft-deletes all scales of one reward at once.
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
    public class SPIFScaleRepository : DapperRepository<SPFRewardScale>, ISPIFScaleRepository
    {
        public SPIFScaleRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public SPIFScaleRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// Column names must match SPFRewardScale members for Dapper's by-name mapping; the {where}
        /// and {orderby} tokens are returned unresolved.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT 
                        id,
                        spif_reward_system_id,
                        min_value,
                        max_value,
                        amount,
                        is_deleted,
                        create_user,
		                last_user,
		                create_date,
		                last_update,
		                company_id,
                        reward_type_comment,
                        reward_type_id,
                        scale_type_id
                        FROM spf_spif_reward_system_scales {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM spf_spif_reward_system_scales {where} ";
            }
        }

        /// <summary>
        /// id is not inserted, so the database generates it; RETURNING hands back the full stored
        /// row including that id.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO spf_spif_reward_system_scales(
                            spif_reward_system_id,
                            min_value,
                            max_value,
                            amount,
                            is_deleted,
                            create_user,
		                    last_user,
		                    create_date,
		                    last_update,
		                    company_id,
                            reward_type_comment,
                            reward_type_id,
                            scale_type_id)
                       VALUES (
	                        :spif_reward_system_id,
                            :min_value,
                            :max_value,
                            :amount,
                            :is_deleted,
                            :create_user,
		                    :last_user,
		                    :create_date,
		                    :last_update,
		                    :company_id,
                            :reward_type_comment,
                            :reward_type_id,
                            :scale_type_id)
                       RETURNING 
                            id,
                            spif_reward_system_id,
                            min_value,
                            max_value,
                            amount,
                            is_deleted,
                            create_user,
		                    last_user,
		                    create_date,
		                    last_update,
		                    company_id,
                            reward_type_comment,
                            reward_type_id,
                            scale_type_id";
            }
        }

        /// <summary>
        /// All columns, creation fields included, are written from the object, so it must hold the
        /// original create_user and create_date.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE spf_spif_reward_system_scales
							SET 
	                            spif_reward_system_id=:spif_reward_system_id,
                                min_value=:min_value,
                                max_value=:max_value,
                                amount=:amount,
                                is_deleted=:is_deleted,
                                create_user=:create_user,
		                        last_user=:last_user,
		                        create_date=:create_date,
		                        last_update=:last_update,
		                        company_id=:company_id,
                                reward_type_comment=:reward_type_comment,
                                reward_type_id=:reward_type_id,
                                scale_type_id=:scale_type_id
							WHERE 
                                id = :id
							    RETURNING 
                                id,
	                            spif_reward_system_id,
                                min_value,
                                max_value,
                                amount,
                                is_deleted,
                                create_user,
		                        last_user,
		                        create_date,
		                        last_update,
		                        company_id,
                                reward_type_comment,
                                reward_type_id,
                                scale_type_id";
            }
        }

        /// <summary>
        /// Only is_deleted is set for the one row with the given id; selectSql does not exclude
        /// such rows on its own.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return @"
                    UPDATE spf_spif_reward_system_scales SET is_deleted = true WHERE id = :id
                ";
            }
        }

        /// <summary>
        /// This function will get the scales for a given spif and reward id.
        /// The Spif id is to check user and  also get to make sure reward_id belongs to the Spif
        /// </summary>
        public List<SPFRewardScale> GetScalesByRewardId(int id, int reward_id)
        {
            // Placeholder {0} is the spif id, {1} the login user's company and {2} the reward id.
            // For id 7, reward_id 12 and company 3, only live scales of reward 12 in company 3
            // come back, and the join keeps them only if reward 12 has spif_id 7. A mismatch gives
            // an empty list. Only seven columns are selected, so other members such as
            // reward_type_id and the audit dates keep their defaults.
            var qry = string.Format(@"SELECT rs.id, rs.spif_reward_system_id, rs.min_value, rs.max_value, rs.amount, rs.company_id, rs.is_deleted
                                            FROM public.spf_spif_reward_system_scales rs
                                            join public.spf_spif_reward_systems r on rs.spif_reward_system_id  =r.id
                                            where rs.is_deleted=false and rs.company_id ={1} and rs.spif_reward_system_id={2}  and r.spif_id ={0}
                                            ;", id,CurrentProfile.LoginUser.company,reward_id);

            return base.QueryContext<SPFRewardScale>(qry).ToList();
        }

        /// <summary>
        /// This function marks the scales of a given reward as deleted and returns the query result
        /// </summary>
        public List<SPFRewardScale> DeleteScales(SPFReward reward)
        {
            // Sets is_deleted on every scale whose spif_reward_system_id equals reward.id, whether
            // or not it was already deleted; reward must not be null.
            var qry = string.Format(@"UPDATE public.spf_spif_reward_system_scales set is_deleted = true where spif_reward_system_id ={1}
                                            ;", CurrentProfile.LoginUser.company, reward.id);

            // Delete the Records
            return base.QueryContext<SPFRewardScale>(qry).ToList(); ;
        }
    }
}
