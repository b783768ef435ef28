/*
 * Stores reward transaction detail rows in PostgreSQL through the Dapper base repository and keeps
 * the wallet balance tables in step with them. Detail rows are created and edited through the
 * inherited SQL templates and soft-deleted together with the balance rows that reference them.
 * Lookup queries turn prefixed user, role, store and store-group codes into wallet ids. The
 * balance methods read the header's transaction_type operator, negate amounts when it is 2, and
 * add or subtract each amount in both mywallet_balance_current and the monthly mywallet_balance
 * rows, in approved or pending columns by status. DeleteAllBalance must run before
 * DeleteRewardTransactionDetail, which hides the rows it reads.
 */
using BTInfra.Data.Dapper;
using log4net;
using Npgsql;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using System;
using System.Linq;
using System.Collections.Generic;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction
{
    /// <summary>
    /// Every query here is built as text with string.Format and run through the inherited
    /// QueryContext and ExecuteQuery helpers. No transaction is opened, so each statement commits
    /// on its own and a failure midway leaves the earlier statements applied.
    /// </summary>
    public class RewardTransactionDetailRepository : DapperRepository<RewardTransactionDetail>
    {
        /// <summary>
        /// Opens its own context from a connection string and provider name; keyColumn names the
        /// key column used by the base repository.
        /// </summary>
        public RewardTransactionDetailRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        /// <summary>
        /// Reuses an existing DapperContext instead of opening a new one, with the same keyColumn
        /// meaning as the other constructor.
        /// </summary>
        public RewardTransactionDetailRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }
        /// <summary>
        /// The brace tokens are literal text in the template and are not string.Format slots;
        /// countSql uses the same {where} token as this select.
        /// </summary>
        public override string selectSql => "SELECT	* FROM mywallet_reward_trans_detail {where} {orderby} {page_offset} {page_limit};";
        /// <summary>
        /// Counts ids with the same {where} token as selectSql, so one filter can serve both
        /// statements.
        /// </summary>
        public override string countSql => @"SELECT count(id) FROM mywallet_reward_trans_detail {where};";
        /// <summary>
        /// Named :parameters are bound from the entity's properties. create_date and last_update
        /// come from the database's now(), not from the DateTime values set in
        /// UpsertRewardTransactionDetail. RETURNING sends the stored row back, including the new
        /// id.
        /// </summary>
        public override string insertSql => @"INSERT INTO mywallet_reward_trans_detail(mywallet_reward_trans_header_id,rule_id,reward_type_id,reward_value,transaction_status_id,approval_status_id,module_transaction_id,entity_id,wallet_id,create_date,create_user,last_update,last_user,company_id,is_deleted,type,comment,poi_id)
						VALUES (:mywallet_reward_trans_header_id,:rule_id,:reward_type_id,:reward_value,:transaction_status_id,:approval_status_id,:module_transaction_id,:entity_id,:wallet_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:type,:comment,:poi_id)
                        RETURNING id,mywallet_reward_trans_header_id,rule_id,reward_type_id,reward_value,transaction_status_id,approval_status_id,module_transaction_id,entity_id,wallet_id,create_date,create_user,last_update,last_user,company_id,is_deleted,type,comment,poi_id;";
        /// <summary>
        /// Only the listed columns change. entity_id, wallet_id, company_id, type, is_deleted and
        /// the create_* columns keep their stored values whatever the entity holds. last_update
        /// again comes from now().
        /// </summary>
        public override string updateSql => @"UPDATE mywallet_reward_trans_detail 
                            SET mywallet_reward_trans_header_id=:mywallet_reward_trans_header_id,
                                rule_id=:rule_id,
                                reward_type_id=:reward_type_id,
                                reward_value=:reward_value,
                                transaction_status_id=:transaction_status_id,
                                approval_status_id=:approval_status_id,
                                module_transaction_id=:module_transaction_id,
                                last_user=:last_user,
                                last_update=now(),
                                comment=:comment,
                                poi_id=:poi_id
                         WHERE id=:id
                            RETURNING id,mywallet_reward_trans_header_id,rule_id,reward_type_id,reward_value,transaction_status_id,approval_status_id,module_transaction_id,entity_id,wallet_id,create_date,create_user,last_update,last_user,company_id,is_deleted,type,comment;";
        /// <summary>
        /// A hard delete by id. The Delete* methods below soft-delete by setting is_deleted
        /// instead.
        /// </summary>
        public override string deleteSql => "DELETE FROM mywallet_reward_trans_detail WHERE id=:id;";
        
        /// <summary>
        /// An id of 0 means a new row; any other id updates that row. The passed object is changed
        /// in place (audit fields, company and is_deleted), so the caller sees those changes. The
        /// result is built from the row returned by the base Insert or Update, not from the input.
        /// </summary>
        public RewardTransactionDetailDetail UpsertRewardTransactionDetail(RewardTransactionDetailDetail data, int personID, int companyID)
        {
            RewardTransactionDetail poco = new RewardTransactionDetail();
            // For a new row, company, creator and is_deleted are set here, so whatever the caller
            // put in them is overwritten.
            if (data.id == 0)
            {
                data.company_id     = companyID;
                data.create_date    = DateTime.Now;
                data.create_user    = personID;
                data.last_update    = DateTime.Now;
                data.last_user      = personID;
                data.is_deleted     = false;
                // Converts the detail-shaped input into the entity type the base repository maps
                // against insertSql.
                poco = new RewardTransactionDetail(data);
                // The returned entity replaces the local one, so the returned detail carries the
                // database-assigned id and timestamps.
                poco = Insert(poco);
            }
            else
            {
                // On update only last_user and last_update are refreshed. company_id and
                // create_user stay as passed, and updateSql does not write them anyway.
                data.last_update = DateTime.Now;
                data.last_user = personID;
                poco = new RewardTransactionDetail(data);
                poco = Update(poco);
            }
            // Wraps the stored row back into the detail type for the caller.
            return new RewardTransactionDetailDetail(poco);
        }

        /// <summary>
        /// Soft-deletes one detail and every balance row linked to it through
        /// mywallet_reward_trans_detail_id. The amounts are not subtracted here; DeleteBalance does
        /// that, and it still reads the detail after this because its query does not filter on
        /// is_deleted.
        /// </summary>
        public int DeleteRewardTransactionDetailByID(int id)
        {
            string strSql = string.Empty;
            // An id of 0 runs no statement and returns 0.
            if (id != 0)
            {
                // The three updates run in order as separate statements. If a later one fails, the
                // detail stays marked deleted while its balance rows stay visible.
                strSql = string.Format("UPDATE mywallet_reward_trans_detail SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(strSql);                
                strSql = string.Format("UPDATE mywallet_balance_current SET is_deleted = true WHERE mywallet_reward_trans_detail_id = {0};", id);
                ExecuteQuery(strSql);
                strSql = string.Format("UPDATE mywallet_balance SET is_deleted = true WHERE mywallet_reward_trans_detail_id = {0};", id);
                ExecuteQuery(strSql);
            }
            // Returns the id it was given, whether or not any row matched.
            return id;
        }

        /// <summary>
        /// Soft-deletes every detail of a header and the balance rows of those details. Call
        /// DeleteAllBalance first: it reads only details that are not yet deleted, and after this
        /// method it would find none.
        /// </summary>
        public int DeleteRewardTransactionDetail(int mywallet_reward_trans_header_id)
        {
            string strSql = string.Empty;
            if (mywallet_reward_trans_header_id != 0)
            {
                // The ids are read before the update on the next statement, because afterwards the
                // is_deleted = false filter would match nothing and no balance row would be
                // reached.
                string sql = string.Format(@"select id from mywallet_reward_trans_detail WHERE mywallet_reward_trans_header_id = {0} and is_deleted = false;", mywallet_reward_trans_header_id);
                var idList = QueryContext<RewardTransactionDetail>(sql).ToList();
                // This update has no is_deleted filter, so details that were already deleted are
                // marked again, which leaves them unchanged.
                strSql = string.Format("UPDATE mywallet_reward_trans_detail SET is_deleted = true WHERE mywallet_reward_trans_header_id = {0};", mywallet_reward_trans_header_id);
                ExecuteQuery(strSql);

                if (idList.Count > 0)
                {
                    // Two updates are run for each collected id. For example, a header with 3 live
                    // details runs 6 balance updates.
                    for (int i = 0; i < idList.Count; i++)
                    {
                        strSql = string.Format("UPDATE mywallet_balance_current SET is_deleted = true WHERE mywallet_reward_trans_detail_id = {0};", idList[i].id);
                        ExecuteQuery(strSql);
                        strSql = string.Format("UPDATE mywallet_balance SET is_deleted = true WHERE mywallet_reward_trans_detail_id = {0};", idList[i].id);
                        ExecuteQuery(strSql);
                    }
                }
            }
            // Returns the header id as passed, also when it was 0 and nothing ran.
            return mywallet_reward_trans_header_id;
        }

        /// <summary>
        /// Looks up a person by a code made of 'u_' followed by the person_id. For example, "u_15"
        /// matches person 15. Single quotes in str are doubled so the SQL literal stays closed.
        /// Because LIKE is used, % and _ in str act as wildcards, and the _ of the prefix itself
        /// matches any single character.
        /// </summary>
        public int GetSingleUserList(string str)
        {
            var sql = String.Format(@"select person_id as wallet_id from person where 'u_' || person_id like '{0}';", str?.Replace("'", "''"));
            // FirstOrDefault on int gives 0 when no person matches. If a pattern matches several
            // people, the first row the database returns is used.
            var result = QueryContext<int>(sql).FirstOrDefault();
            return (result);
        }

        /// <summary>
        /// Returns id when a person row with that person_id exists, and 0 otherwise.
        /// </summary>
        public int GetSingleUserListByID(int id)
        {
            var sql = String.Format(@"select person_id as wallet_id from person where person_id = {0};", id);
            var result = QueryContext<int>(sql).FirstOrDefault();
            return (result);
        }

        /// <summary>
        /// Turns a 'r_' role code into (wallet_id, entity_id) pairs, carried in
        /// RewardTransactionDetail through the column aliases. The inner join yields one row per
        /// matching role of a person, so a person can appear more than once. The outer IN clause
        /// repeats the same role match.
        /// </summary>
        public List<RewardTransactionDetail> Getperson_company_roleList(string str)
        {
            var sql = String.Format(@"select person.person_id as wallet_id, role_id as entity_id from person 
                                           inner join (select person_id, role_id from person_company_role where 'r_' || role_id like '{0}') as person_company_role on person_company_role.person_id = person.person_id 
                                           where person.person_id in (select person_id from person_company_role where 'r_' || role_id like '{0}');", str?.Replace("'", "''"));
            var result = QueryContext<RewardTransactionDetail>(sql).ToList();
            return (result);
        }

        /// <summary>
        /// Distinct person ids holding the role, limited to the company of
        /// CurrentProfile.LoginUser. The parameter named str is the numeric role id.
        /// </summary>
        public List<int> Getperson_company_roleListByID(int str)
        {
            var sql = String.Format(@"select distinct person_id from person_company_role where role_id = {0} and company_id = {1};", str, CurrentProfile.LoginUser.company);
            var result = QueryContext<int>(sql).ToList();
            return (result);
        }

        /// <summary>
        /// Same shape as the role lookup, for a 's_' store code: wallet_id is the store user,
        /// entity_id the store. A user can appear once per matching store.
        /// </summary>
        public List<RewardTransactionDetail> Getcompany_store_usersList(string str)
        {
            var sql = String.Format(@"select person.person_id as wallet_id,  store_id as entity_id from person
                                           inner join (select user_id, store_id from company_store_users where 's_' || store_id like '{0}') as company_store_users on company_store_users.user_id = person.person_id
                                           where person.person_id in (select user_id from company_store_users where 's_' || store_id like '{0}');", str?.Replace("'", "''"));
            var result = QueryContext<RewardTransactionDetail>(sql).ToList();
            return (result);
        }

        /// <summary>
        /// Distinct user ids of one store within the logged-in user's company. str here is the
        /// numeric store id.
        /// </summary>
        public List<int> Getcompany_store_usersListByID(int str)
        {
            var sql = String.Format(@"select distinct user_id from company_store_users where store_id = {0} and company_id = {1};", str, CurrentProfile.LoginUser.company);
            var result = QueryContext<int>(sql).ToList();
            return (result);
        }

        /// <summary>
        /// Resolves a 'd_' store-group code to the users of all stores in that group, paired with
        /// the group id as entity_id. DISTINCT keeps a user who works in two stores of the same
        /// group to one row per group. Rows with user_id 0 are left out.
        /// </summary>
        public List<RewardTransactionDetail> Getcompany_store_group_usersList(string str)
        {
            // The same group pattern is matched three times (join, store filter and person
            // filter), and all three use the one escaped str.
            var sql = String.Format(@"select distinct person.person_id as wallet_id, user_group.store_group_id as entity_id from person 
                                           inner join (select distinct user_id, store_group_id from company_store_users
                                           inner join (select distinct store_id,store_group_id from company_store_group_stores where 'd_' || store_group_id like '{0}') as _group on _group.store_id = company_store_users.store_id
                                           where company_store_users.store_id in (select distinct store_id from company_store_group_stores where 'd_' || store_group_id like '{0}') and user_id <> 0) as user_group on user_group.user_id = person.person_id where person_id in 
                                           (select distinct user_id from company_store_users where store_id in (select distinct store_id from company_store_group_stores where 'd_' || store_group_id like '{0}'));", str?.Replace("'", "''"));
            var result = QueryContext<RewardTransactionDetail>(sql).ToList();
            return (result);
        }

        /// <summary>
        /// Distinct users of every store in the numbered store group, filtered by the logged-in
        /// user's company.
        /// </summary>
        public List<int> Getcompany_store_group_usersListByID(int str)
        {
            var sql = String.Format(@"select distinct user_id  from company_store_users
                                            inner join company_store_group_stores user_group on user_group.store_id = company_store_users.store_id 
                                            where store_group_id = {0} and company_id = {1};", str, CurrentProfile.LoginUser.company);
            var result = QueryContext<int>(sql).ToList();
            return (result);
        }

        /// <summary>
        /// Live details of a header in id order, with the wallet owner's username and the reward
        /// type title added. Because of the inner joins, a detail whose wallet has no person row or
        /// whose reward type has no header row is left out.
        /// </summary>
        public List<RewardTransactionDetail> GetTransactionDetails(int mywallet_reward_trans_header_id)
        {
            // The aliases user and rewardtype must match properties of RewardTransactionDetail for
            // Dapper to fill them; unmatched columns are dropped.
            var sql = String.Format(@"select det.id id,det.mywallet_reward_trans_header_id, det.wallet_id, det.reward_type_id, p.username as user, reward.title as rewardtype, det.reward_value, det.transaction_status_id, 
                                            det.approval_status_id, det.comment from mywallet_reward_trans_detail det
                                            inner join person p on p.person_id =  det.wallet_id
                                            inner join mywallet_reward_type_header reward on reward.id = det.reward_type_id
                                            where mywallet_reward_trans_header_id = {0} and det.is_deleted = false order by det.id asc;", mywallet_reward_trans_header_id);
            var result = QueryContext<RewardTransactionDetail>(sql).ToList();
            return (result);
        }

        /// <summary>
        /// Reads the transaction_type.operator of the header's type into transaction_status_id.
        /// This is the value the balance methods compare with 2. Returns null when the header or
        /// its type does not exist.
        /// </summary>
        public RewardTransactionDetail GetTransactionOperatorType(int id)
        {
            var sql = String.Format(@"select operator as transaction_status_id from transaction_type
                                            inner join mywallet_reward_trans_header header_ on header_.transaction_type =  transaction_type.id 
                                            where  header_.id = {0};", id);
            var result = QueryContext<RewardTransactionDetail>(sql).FirstOrDefault();
            return (result);
        }

        /// <summary>
        /// Adds or moves one detail's amount in the balance tables. insert_type 2 always inserts
        /// fresh approved rows. insert_type 0 updates existing rows or inserts new ones.
        /// insert_type 1 removes the stored old amount and then adds the new one. Any other
        /// insert_type only runs the reads. An id of 0 skips everything and returns 0. The detail
        /// row must exist, since the branches that read oldvalue throw when it is missing.
        /// </summary>
        public int UpdateBalance(int mywallet_reward_trans_detail_id,decimal value,int wallet_id,int reward_type_id, int transaction_status_id,
                                int approval_status_id,int mywallet_reward_trans_header_id, int insert_type, int companyID, int personID, int poi_id) {
            string strSql = string.Empty;
            string strSql2 = string.Empty;
            int status_id = 0;
            // localvalue keeps the amount as passed, before any sign change. It is written to
            // gained_value or gained_pending_value, while the possibly negated value moves the
            // balance. Example: value 50 with operator 2 adds -50 to the balance and sets gained
            // to 50.
            decimal localvalue = value;
            RewardTransactionDetailDetail statusType = new RewardTransactionDetailDetail();
            // The operator stays 0 when the header has no transaction type row, and amounts then
            // keep their sign.
            var sql = String.Format(@"select operator as transaction_status_id from transaction_type
                                            inner join mywallet_reward_trans_header header_ on header_.transaction_type =  transaction_type.id 
                                            where  header_.id = {0};", mywallet_reward_trans_header_id);
            statusType = QueryContext<RewardTransactionDetailDetail>(sql).FirstOrDefault();
            
            if (statusType != null) {
                status_id = statusType.transaction_status_id;
            }

            // Reads the stored amount, statuses and reward type before any change, so insert_type
            // 1 can undo what the detail added earlier.
            if (mywallet_reward_trans_detail_id != 0) {
                RewardTransactionDetailDetail oldvalue = new RewardTransactionDetailDetail();
                var sql2 = String.Format(@"select reward_value, transaction_status_id, approval_status_id, reward_type_id from mywallet_reward_trans_detail where id = {0};", mywallet_reward_trans_detail_id);
                oldvalue = QueryContext<RewardTransactionDetailDetail>(sql2).FirstOrDefault();
                
                // Both the stored and the new amount are negated, so subtracting the old amount
                // and adding the new one stay symmetric. Example: stored 30, new 40, operator 2:
                // balance - (-30) + (-40) gives a net change of -10.
                if (status_id == 2) {
                    oldvalue.reward_value = -(oldvalue.reward_value);
                    value = -(value);
                }

                // Inserts a new current row and a new monthly row with the amount in the approved
                // columns, whatever the statuses are, and without checking for existing rows.
                if (insert_type == 2)
                {
                    strSql = string.Format("INSERT into mywallet_balance_current (entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted,poi_id)" +
                                           "VALUES(0,{1},{2},{0},{0},0,0,0,0, now(),{3}, now(),{3},{4},false,{5}); ", value, wallet_id, reward_type_id, personID, companyID, poi_id);
                    ExecuteQuery(strSql);
                    // The monthly row is linked to the newest current row for the wallet, type and
                    // company, which is taken to be the one inserted just above. A concurrent
                    // insert for the same keys could be picked up instead.
                    var sql3 = String.Format(@"select * from mywallet_balance_current where wallet_id = {0} and reward_type_id = {1} 
                                            and company_id = {2} order by id desc limit 1;", wallet_id, reward_type_id,companyID);
                    var current_data = QueryContext<WalletBalance>(sql3).FirstOrDefault();
                    // month and year come from the application clock, while the timestamps come
                    // from the database's now().
                    strSql2 = string.Format("INSERT into mywallet_balance (mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted, month, year,poi_id)" +
                                           "VALUES({5},0,{1},{2},{0},{0},0,0,0,0, now(),{3}, now(),{3},{4},false,{6},{7},{8}); ", value, wallet_id, reward_type_id, personID, companyID, current_data.id, DateTime.Now.Month, DateTime.Now.Year, poi_id);
                    ExecuteQuery(strSql2);
                }
                           
                // Only the approved path goes through AddApprovedAmount, which filters by company
                // and poi and can open a new month's row.
                if (insert_type == 0) {
                    var sql3 = String.Format(@"select * from mywallet_balance where wallet_id = {0} and reward_type_id = {1} 
                                          and company_id = {2} and poi_id = {3}  ;", wallet_id, reward_type_id, companyID, poi_id);

                    // The existence check filters by company and poi. The approved UPDATEs below
                    // match the same keys, the monthly one only for the current month. The pending
                    // UPDATEs match only wallet_id and reward_type_id, so they change every row of
                    // that wallet and reward type, including every month and poi in mywallet_balance.
                    if (QueryContext<WalletBalance>(sql3).FirstOrDefault() != null)
                    {
                        // Both the transaction status and the approval status must be APPROVED;
                        // any other combination counts as pending.
                        if (transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED) && approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED))
                        {
                            AddApprovedAmount(value, localvalue, wallet_id, reward_type_id, companyID, poi_id, personID);
                        }
                        else
                        {
                            // The gained_pending_value column is overwritten with the unsigned
                            // amount, while balance_pending_value accumulates the signed one.
                            strSql = string.Format("UPDATE mywallet_balance_current SET gained_pending_value = {5}, balance_pending_value = balance_pending_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id,oldvalue.reward_value, localvalue);
                            strSql2 = string.Format("UPDATE mywallet_balance SET gained_pending_value = {5}, balance_pending_value = balance_pending_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }
                    }
                    else
                    {
                        // No row exists yet for this wallet, type, company and poi, so a current
                        // row and a monthly row are created, each holding the first amount.
                        if (approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED) && transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED))
                        {
                            // In the approved first entry, the amount goes to both balance_value
                            // and gained_value, and every pending column starts at 0.
                            strSql = string.Format("INSERT into mywallet_balance_current (entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted,poi_id)" +
                                           "VALUES(0,{1},{2},{0},{0},0,0,0,0, now(),{3}, now(),{3},{4},false,{5}); ", value, wallet_id, reward_type_id, personID, companyID, poi_id);
                            ExecuteQuery(strSql);
                            var sql4 = String.Format(@"select * from mywallet_balance_current where wallet_id = {0} and reward_type_id = {1} 
                                            and company_id = {2} order by id desc limit 1;", wallet_id, reward_type_id, companyID);
                            var current_data = QueryContext<WalletBalance>(sql4).FirstOrDefault();
                            strSql2 = string.Format("INSERT into mywallet_balance (mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted, month, year,poi_id)" +
                                           "VALUES({5},0,{1},{2},{0},{0},0,0,0,0, now(),{3}, now(),{3},{4},false,{6},{7},{8}); ", value, wallet_id, reward_type_id, personID, companyID, current_data.id, DateTime.Now.Month, DateTime.Now.Year, poi_id);
                            ExecuteQuery(strSql2);
                        }
                        else
                        {
                            // A pending first entry puts the amount in the pending columns of the
                            // current row. The monthly insert below does the same.
                            strSql = string.Format("INSERT into mywallet_balance_current (entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted,poi_id)" +
                                          "VALUES(0,{1},{2},0,0,0,{0},{0},0, now(),{3}, now(),{3},{4},false,{5}); ", value, wallet_id, reward_type_id, personID, companyID, poi_id);
                            ExecuteQuery(strSql);
                            var sql4 = String.Format(@"select * from mywallet_balance_current where wallet_id = {0} and reward_type_id = {1} 
                                            and company_id = {2} order by id desc limit 1;", wallet_id, reward_type_id, companyID);
                            var current_data = QueryContext<WalletBalance>(sql4).FirstOrDefault();
                            strSql2 = string.Format("INSERT into mywallet_balance (mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted, month, year,poi_id)" +
                                          "VALUES({5},0,{1},{2},0,0,0,{0},{0},0, now(),{3}, now(),{3},{4},false,{6},{7},{8}); ", value, wallet_id, reward_type_id, personID, companyID, current_data.id, DateTime.Now.Month, DateTime.Now.Year, poi_id);
                            ExecuteQuery(strSql2);
                        }
                    }
                }

                else if (insert_type == 1)
                {
                    // When the reward type is unchanged, the new amount is added to the same rows
                    // the old one is taken from, with no existence check.
                    if (reward_type_id == oldvalue.reward_type_id)
                    {
                        // REMOVE THE OLD AMOUNT

                        if (oldvalue.approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED) && oldvalue.transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED))
                        {
                            // The old amount leaves the approved or the pending column according
                            // to the statuses stored on the detail, not the new ones. This matters
                            // when an edit moves a detail from pending to approved.
                            strSql = string.Format("UPDATE mywallet_balance_current SET balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            strSql2 = string.Format("UPDATE mywallet_balance SET balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }
                        else
                        {
                            // For an old pending amount, gained_pending_value is left as it was;
                            // only the running balance_pending_value is reduced.
                            strSql = string.Format("UPDATE mywallet_balance_current SET balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            strSql2 = string.Format("UPDATE mywallet_balance SET balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }

                        // ADD THE NEW AMOUNT

                        if (transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED) && approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED))
                        {
                            // The new amount goes to the approved columns only when both new
                            // statuses are APPROVED. gained_value is overwritten with localvalue
                            // rather than increased.
                            strSql = string.Format("UPDATE mywallet_balance_current SET gained_value = {5}, balance_value = balance_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                            strSql2 = string.Format("UPDATE mywallet_balance SET gained_value = {5}, balance_value = balance_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }
                        else
                        {
                            // For a pending new amount, the same overwrite-and-accumulate pattern
                            // applies to the pending columns.
                            strSql = string.Format("UPDATE mywallet_balance_current SET gained_pending_value = {5}, balance_pending_value = balance_pending_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                            strSql2 = string.Format("UPDATE mywallet_balance SET gained_pending_value = {5}, balance_pending_value = balance_pending_value +({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }
                    }
                    else
                    {
                        // REMOVE THE OLD AMOUNT

                        if (oldvalue.approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED) && oldvalue.transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED))
                        {
                            strSql = string.Format("UPDATE mywallet_balance_current SET balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            strSql2 = string.Format("UPDATE mywallet_balance SET balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }
                        else
                        {
                            strSql = string.Format("UPDATE mywallet_balance_current SET balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            strSql2 = string.Format("UPDATE mywallet_balance SET balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }

                        // ADD THE NEW AMOUNT

                        var sql3 = String.Format(@"select * from mywallet_balance where wallet_id = {0} and reward_type_id = {1} 
                                            and company_id = {2} ;", wallet_id, reward_type_id, companyID);

                        // When the reward type changes, rows for the new type may not exist yet.
                        // This check looks for a monthly row for wallet, new type and company,
                        // ignoring poi.
                        if (QueryContext<WalletBalance>(sql3).FirstOrDefault() != null)
                        {
                            // Rows for the new type exist, so the amount is added to them with the
                            // same approved/pending split as in the same-type case.
                            if (transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED) && approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED))
                            {
                                strSql = string.Format("UPDATE mywallet_balance_current SET gained_value = {5}, balance_value = balance_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                                strSql2 = string.Format("UPDATE mywallet_balance SET gained_value = {5}, balance_value = balance_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                                ExecuteQuery(strSql);
                                ExecuteQuery(strSql2);
                            }
                            else
                            {
                                strSql = string.Format("UPDATE mywallet_balance_current SET gained_pending_value = {5}, balance_pending_value = balance_pending_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                                strSql2 = string.Format("UPDATE mywallet_balance SET gained_pending_value = {5}, balance_pending_value = balance_pending_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                                ExecuteQuery(strSql);
                                ExecuteQuery(strSql2);
                            }
                        }
                        else
                        {
                            // This fallback inserts the amount into the approved or pending
                            // columns according to the new statuses.
                            bool newApproved = transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED) && approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED);
                            // Placeholders {6} and {7} carry the amount into the approved or the
                            // pending pair. Example: value 20 and pending statuses give 0 in
                            // balance_value and gained_value and 20 in balance_pending_value and
                            // gained_pending_value.
                            strSql = string.Format("INSERT into mywallet_balance_current (entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted,poi_id)" +
                                               "VALUES(0,{1},{2},{6},{6},0,{7},{7},0, now(),{3}, now(),{3},{4},false,{5}); ", value, wallet_id, reward_type_id, personID, companyID, poi_id, newApproved ? value : 0m, newApproved ? 0m : value);
                            ExecuteQuery(strSql);
                            var sql4 = String.Format(@"select * from mywallet_balance_current where wallet_id = {0} and reward_type_id = {1} 
                                            and company_id = {2} order by id desc limit 1;", wallet_id, reward_type_id, companyID);
                            // Links the monthly row to the newest current row for the keys. This
                            // read must come after the current-row insert.
                            var current_data = QueryContext<WalletBalance>(sql4).FirstOrDefault();
                            strSql2 = string.Format("INSERT into mywallet_balance (mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted, month, year,poi_id)" +
                                           "VALUES({5},0,{1},{2},{9},{9},0,{10},{10},0, now(),{3}, now(),{3},{4},false,{6},{7},{8}); ", value, wallet_id, reward_type_id, personID, companyID, current_data.id, DateTime.Now.Month, DateTime.Now.Year, poi_id, newApproved ? value : 0m, newApproved ? 0m : value);
                            ExecuteQuery(strSql2);
                        }
                    }
                }
            }
            // Returns the detail id as passed, whichever branch ran.
            return mywallet_reward_trans_detail_id;
        }

        /// <summary>
        /// Adds an approved amount to the current row and to this month's row for the wallet,
        /// reward type, company and poi, setting gained_value to localvalue. The first amount of
        /// a new month opens that month's row.
        /// </summary>
        private void AddApprovedAmount(decimal value, decimal localvalue, int wallet_id, int reward_type_id, int companyID, int poi_id, int personID)
        {
            // The current row is matched by wallet, type, company and poi. If no such row exists,
            // nothing changes here and no current row is created.
            ExecuteQuery(string.Format("UPDATE mywallet_balance_current SET gained_value = {1}, balance_value = balance_value+({0}) WHERE wallet_id = {2} and reward_type_id = {3} and company_id = {4} and poi_id = {5};", value, localvalue, wallet_id, reward_type_id, companyID, poi_id));
            // The monthly update is limited to this month and year, and its ExecuteQuery result is
            // compared with 0; at 0 the INSERT…SELECT opens the month's row. max(id) over current
            // rows for wallet, type and company (ignoring poi) fills the link. With no such row,
            // the aggregate still gives one row, so the insert runs with a null link.
            if (ExecuteQuery(string.Format("UPDATE mywallet_balance SET gained_value = {1}, balance_value = balance_value+({0}) WHERE wallet_id = {2} and reward_type_id = {3} and company_id = {4} and poi_id = {5} and month = {6} and year = {7};", value, localvalue, wallet_id, reward_type_id, companyID, poi_id, DateTime.Now.Month, DateTime.Now.Year)) == 0)
                ExecuteQuery(string.Format("INSERT into mywallet_balance (mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted, month, year,poi_id)" +
                           "SELECT max(id),0,{1},{2},{0},{0},0,0,0,0, now(),{3}, now(),{3},{4},false,{5},{6},{7} FROM mywallet_balance_current WHERE wallet_id = {1} and reward_type_id = {2} and company_id = {4};", value, wallet_id, reward_type_id, personID, companyID, DateTime.Now.Month, DateTime.Now.Year, poi_id));
        }

        /// <summary>
        /// Does the same as UpdateBalance with insert_type 0 or 1, but poi_id comes before
        /// insert_type in the parameter list and there is no insert_type 2 branch, so a caller
        /// switching between the two must reorder its arguments.
        /// </summary>
        public int UpdateBalanceByAdmin(int mywallet_reward_trans_detail_id, decimal value, int wallet_id, int reward_type_id, int transaction_status_id,
                                int approval_status_id, int mywallet_reward_trans_header_id, int poi_id , int insert_type, int companyID, int personID)
        {
            string strSql = string.Empty;
            string strSql2 = string.Empty;
            int status_id = 0;
            decimal localvalue = value;
            RewardTransactionDetailDetail statusType = new RewardTransactionDetailDetail();
            var sql = String.Format(@"select operator as transaction_status_id from transaction_type
                                            inner join mywallet_reward_trans_header header_ on header_.transaction_type =  transaction_type.id 
                                            where  header_.id = {0};", mywallet_reward_trans_header_id);
            statusType = QueryContext<RewardTransactionDetailDetail>(sql).FirstOrDefault();

            if (statusType != null)
            {
                status_id = statusType.transaction_status_id;
            }

            // An id of 0 skips all balance work and returns 0. The detail row must exist, because
            // oldvalue is dereferenced in every branch below.
            if (mywallet_reward_trans_detail_id != 0)
            {
                RewardTransactionDetailDetail oldvalue = new RewardTransactionDetailDetail();
                var sql2 = String.Format(@"select reward_value, transaction_status_id, approval_status_id, reward_type_id from mywallet_reward_trans_detail where id = {0};", mywallet_reward_trans_detail_id);
                oldvalue = QueryContext<RewardTransactionDetailDetail>(sql2).FirstOrDefault();

                // As in UpdateBalance, operator 2 flips the sign of both the stored and the new
                // amount, while localvalue keeps the unsigned figure for the gained columns.
                if (status_id == 2)
                {
                    oldvalue.reward_value = -(oldvalue.reward_value);
                    value = -(value);
                }

                // The existence check uses wallet, type, company and poi, and the approved path
                // then goes through AddApprovedAmount.
                if (insert_type == 0)
                {
                    var sql3 = String.Format(@"select * from mywallet_balance where wallet_id = {0} and reward_type_id = {1} 
                                          and company_id = {2} and poi_id = {3}  ;", wallet_id, reward_type_id, companyID,poi_id);

                    if (QueryContext<WalletBalance>(sql3).FirstOrDefault() != null)
                    {
                        if (transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED) && approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED))
                        {
                            AddApprovedAmount(value, localvalue, wallet_id, reward_type_id, companyID, poi_id, personID);
                        }
                        else
                        {
                            strSql = string.Format("UPDATE mywallet_balance_current SET gained_pending_value = {5}, balance_pending_value = balance_pending_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                            strSql2 = string.Format("UPDATE mywallet_balance SET gained_pending_value = {5}, balance_pending_value = balance_pending_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }
                    }
                    else
                    {
                        // First entry for these keys: both rows are created, with the amount in
                        // the approved pair only when both statuses are APPROVED.
                        if (approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED) && transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED))
                        {
                            strSql = string.Format("INSERT into mywallet_balance_current (entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted,poi_id)" +
                                           "VALUES(0,{1},{2},{0},{0},0,0,0,0, now(),{3}, now(),{3},{4},false,{5}); ", value, wallet_id, reward_type_id, personID, companyID, poi_id);
                            ExecuteQuery(strSql);
                            var sql4 = String.Format(@"select * from mywallet_balance_current where wallet_id = {0} and reward_type_id = {1} 
                                            and company_id = {2} order by id desc limit 1;", wallet_id, reward_type_id, companyID);
                            var current_data = QueryContext<WalletBalance>(sql4).FirstOrDefault();
                            strSql2 = string.Format("INSERT into mywallet_balance (mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted, month, year,poi_id)" +
                                           "VALUES({5},0,{1},{2},{0},{0},0,0,0,0, now(),{3}, now(),{3},{4},false,{6},{7},{8}); ", value, wallet_id, reward_type_id, personID, companyID, current_data.id, DateTime.Now.Month, DateTime.Now.Year, poi_id);
                            ExecuteQuery(strSql2);
                        }
                        else
                        {
                            // Pending first entry: the amount goes to balance_pending_value and
                            // gained_pending_value, and the approved columns start at 0.
                            strSql = string.Format("INSERT into mywallet_balance_current (entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted,poi_id)" +
                                          "VALUES(0,{1},{2},0,0,0,{0},{0},0, now(),{3}, now(),{3},{4},false,{5}); ", value, wallet_id, reward_type_id, personID, companyID, poi_id);
                            ExecuteQuery(strSql);
                            var sql4 = String.Format(@"select * from mywallet_balance_current where wallet_id = {0} and reward_type_id = {1} 
                                            and company_id = {2} order by id desc limit 1;", wallet_id, reward_type_id, companyID);
                            var current_data = QueryContext<WalletBalance>(sql4).FirstOrDefault();
                            strSql2 = string.Format("INSERT into mywallet_balance (mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted, month, year,poi_id)" +
                                          "VALUES({5},0,{1},{2},0,0,0,{0},{0},0, now(),{3}, now(),{3},{4},false,{6},{7},{8}); ", value, wallet_id, reward_type_id, personID, companyID, current_data.id, DateTime.Now.Month, DateTime.Now.Year, poi_id);
                            ExecuteQuery(strSql2);
                        }
                    }
                }

                else if (insert_type == 1)
                {
                    // Unchanged reward type: the old amount is taken from the column chosen by the
                    // stored statuses, and the new amount is added by the new statuses.
                    if (reward_type_id == oldvalue.reward_type_id)
                    {
                        // REMOVE THE OLD AMOUNT

                        if (oldvalue.approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED) && oldvalue.transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED))
                        {
                            strSql = string.Format("UPDATE mywallet_balance_current SET balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            strSql2 = string.Format("UPDATE mywallet_balance SET balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }
                        else
                        {
                            strSql = string.Format("UPDATE mywallet_balance_current SET balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            strSql2 = string.Format("UPDATE mywallet_balance SET balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }

                        // ADD THE NEW AMOUNT

                        if (transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED) && approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED))
                        {
                            strSql = string.Format("UPDATE mywallet_balance_current SET gained_value = {5}, balance_value = balance_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                            strSql2 = string.Format("UPDATE mywallet_balance SET gained_value = {5}, balance_value = balance_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }
                        else
                        {
                            strSql = string.Format("UPDATE mywallet_balance_current SET gained_pending_value = {5}, balance_pending_value = balance_pending_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                            strSql2 = string.Format("UPDATE mywallet_balance SET gained_pending_value = {5}, balance_pending_value = balance_pending_value +({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }
                    }
                    else
                    {
                        // REMOVE THE OLD AMOUNT

                        if (oldvalue.approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED) && oldvalue.transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED))
                        {
                            strSql = string.Format("UPDATE mywallet_balance_current SET balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            strSql2 = string.Format("UPDATE mywallet_balance SET balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }
                        else
                        {
                            strSql = string.Format("UPDATE mywallet_balance_current SET balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            strSql2 = string.Format("UPDATE mywallet_balance SET balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", wallet_id, oldvalue.reward_type_id, oldvalue.reward_value);
                            ExecuteQuery(strSql);
                            ExecuteQuery(strSql2);
                        }

                        // ADD THE NEW AMOUNT

                        var sql3 = String.Format(@"select * from mywallet_balance where wallet_id = {0} and reward_type_id = {1} 
                                            and company_id = {2} ;", wallet_id, reward_type_id, companyID);

                        if (QueryContext<WalletBalance>(sql3).FirstOrDefault() != null)
                        {
                            // Rows for the new reward type exist, so the amount is added to them
                            // with the approved/pending split.
                            if (transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED) && approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED))
                            {
                                strSql = string.Format("UPDATE mywallet_balance_current SET gained_value = {5}, balance_value = balance_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                                strSql2 = string.Format("UPDATE mywallet_balance SET gained_value = {5}, balance_value = balance_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                                ExecuteQuery(strSql);
                                ExecuteQuery(strSql2);
                            }
                            else
                            {
                                strSql = string.Format("UPDATE mywallet_balance_current SET gained_pending_value = {5}, balance_pending_value = balance_pending_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                                strSql2 = string.Format("UPDATE mywallet_balance SET gained_pending_value = {5}, balance_pending_value = balance_pending_value+({1}) WHERE wallet_id = {2} and reward_type_id = {3};", mywallet_reward_trans_detail_id, value, wallet_id, reward_type_id, oldvalue.reward_value, localvalue);
                                ExecuteQuery(strSql);
                                ExecuteQuery(strSql2);
                            }
                        }
                        else
                        {
                            // Unlike the UpdateBalance fallback, this one writes the amount to the
                            // approved columns whatever the new statuses are. The current-row
                            // insert lists no poi_id column, while the monthly insert below does
                            // set poi_id.
                            strSql = string.Format("INSERT into mywallet_balance_current (entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted)" +
                                               "VALUES(0,{1},{2},{0},{0},0,0,0,0, now(),{3}, now(),{3},{4},false); ", value, wallet_id, reward_type_id, personID, companyID);
                            ExecuteQuery(strSql);
                            var sql4 = String.Format(@"select * from mywallet_balance_current where wallet_id = {0} and reward_type_id = {1} 
                                            and company_id = {2} order by id desc limit 1;", wallet_id, reward_type_id, companyID);
                            var current_data = QueryContext<WalletBalance>(sql4).FirstOrDefault();
                            // The monthly row links to the newest current row for wallet, type and
                            // company and takes this month and year from the application clock.
                            strSql2 = string.Format("INSERT into mywallet_balance (mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted, month, year,poi_id)" +
                                           "VALUES({5},0,{1},{2},{0},{0},0,0,0,0, now(),{3}, now(),{3},{4},false,{6},{7},{8}); ", value, wallet_id, reward_type_id, personID, companyID, current_data.id, DateTime.Now.Month, DateTime.Now.Year, poi_id);
                            ExecuteQuery(strSql2);
                        }
                    }
                }
            }
            // Returns the detail id as passed.
            return mywallet_reward_trans_detail_id;
        }

        /// <summary>
        /// Reverses one detail's amount: subtracts it from the approved or pending balance by the
        /// detail's stored statuses and resets the matching gained column to 0. The detail's
        /// is_deleted flag is not read, so this also works after DeleteRewardTransactionDetailByID.
        /// A detail id that has no row throws when amount is dereferenced.
        /// </summary>
        public int DeleteBalance(int mywallet_reward_trans_detail_id) {
            string strSql = string.Empty;
            string strSql2 = string.Empty;
            int status_id = 0;
            RewardTransactionDetailDetail amount = new RewardTransactionDetailDetail();
            RewardTransactionDetailDetail statusType = new RewardTransactionDetailDetail();
            // The header is found through the detail row itself, so only the detail id is needed.
            // With id 0 the subquery finds nothing and the operator stays 0.
            var sql2 = String.Format(@"select operator as transaction_status_id from transaction_type
                                            inner join mywallet_reward_trans_header header_ on header_.transaction_type =  transaction_type.id 
                                            where  header_.id = (select mywallet_reward_trans_header_id 
                                            from mywallet_reward_trans_detail where id = {0});", mywallet_reward_trans_detail_id);
            statusType = QueryContext<RewardTransactionDetailDetail>(sql2).FirstOrDefault();
            
            if (statusType != null)
            {
                status_id = statusType.transaction_status_id;
            }

            if (mywallet_reward_trans_detail_id != 0)
            {
                // wallet_id and reward_type_id come from the stored detail, so the rows adjusted
                // are those the detail was booked to, not ones given by the caller.
                var sql = String.Format(@"select reward_value, wallet_id, reward_type_id, transaction_status_id, approval_status_id from mywallet_reward_trans_detail where id = {0};",mywallet_reward_trans_detail_id);
                amount = QueryContext<RewardTransactionDetailDetail>(sql).FirstOrDefault();
                // Operator 2 flips the sign, so a detail that lowered the balance when booked
                // raises it back when deleted. Example: stored 25 gives balance_value - (-25), an
                // increase of 25.
                if (status_id == 2) {
                    amount.reward_value = -(amount.reward_value);
                }                

                // Both statuses must be APPROVED for the approved columns; any other combination
                // reverses the pending columns.
                if (amount.approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED) && amount.transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED))
                {
                    // These updates match every row for the wallet and reward type, across all
                    // companies, pois and months, and they set gained_value to 0 instead of
                    // subtracting.
                    strSql = string.Format("UPDATE mywallet_balance_current SET gained_value=0, balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", amount.wallet_id, amount.reward_type_id, amount.reward_value);
                    strSql2 = string.Format("UPDATE mywallet_balance SET gained_value=0, balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", amount.wallet_id, amount.reward_type_id, amount.reward_value);
                }
                else
                {
                    strSql = string.Format("UPDATE mywallet_balance_current SET gained_pending_value=0, balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", amount.wallet_id, amount.reward_type_id, amount.reward_value);
                    strSql2 = string.Format("UPDATE mywallet_balance SET gained_pending_value=0, balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", amount.wallet_id, amount.reward_type_id, amount.reward_value);
                }
                ExecuteQuery(strSql);
                ExecuteQuery(strSql2);
            }
            return mywallet_reward_trans_detail_id;
        }

        /// <summary>
        /// Reverses the amounts of every live detail under a header with the same rules as
        /// DeleteBalance. It must run before DeleteRewardTransactionDetail for the same header. A
        /// header with no live details changes nothing.
        /// </summary>
        public int DeleteAllBalance(int mywallet_reward_trans_header_id)
        {
            string strSql = string.Empty;
            string strSql2 = string.Empty;
            List<RewardTransactionDetailDetail> amount = new List<RewardTransactionDetailDetail>();
            int status_id = 0;
            RewardTransactionDetailDetail statusType = new RewardTransactionDetailDetail();
            var sql2 = String.Format(@"select operator as transaction_status_id from transaction_type
                                            inner join mywallet_reward_trans_header header_ on header_.transaction_type =  transaction_type.id 
                                            where  header_.id = {0};", mywallet_reward_trans_header_id);
            // The operator is read once for the header and applied to every detail in the loop.
            statusType = QueryContext<RewardTransactionDetailDetail>(sql2).FirstOrDefault();
            
            if (statusType != null)
            {
                status_id = statusType.transaction_status_id;
            }

            if (mywallet_reward_trans_header_id != 0)
            {
                // Details already soft-deleted are skipped, because their amounts were removed
                // when they were deleted individually.
                var sql = String.Format(@"select reward_value, wallet_id, reward_type_id, transaction_status_id, approval_status_id from mywallet_reward_trans_detail where mywallet_reward_trans_header_id = {0} and is_deleted is not true;"
                                            , mywallet_reward_trans_header_id);
                amount = QueryContext<RewardTransactionDetailDetail>(sql).ToList();

                // Each detail is reversed on its own, so two details for the same wallet and type
                // lower the balance twice, while the gained column is simply set to 0 each time.
                for (int i = 0; i < amount.Count; i++)
                {
                    // The sign flip changes the loaded object only; the detail rows in the
                    // database keep their stored values.
                    if (status_id == 2) {
                        amount[i].reward_value = -(amount[i].reward_value);
                    }

                    if (amount[i].approval_status_id == Convert.ToInt32(ApprovalStatus.APPROVED) && 
                        amount[i].transaction_status_id == Convert.ToInt32(TransactionStatus.APPROVED))
                    {
                        // Approved details reduce balance_value; others reduce
                        // balance_pending_value, each for every row of that wallet and reward
                        // type.
                        strSql = string.Format("UPDATE mywallet_balance_current SET gained_value=0, balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", amount[i].wallet_id, amount[i].reward_type_id, amount[i].reward_value);
                        strSql2 = string.Format("UPDATE mywallet_balance SET gained_value=0, balance_value = balance_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", amount[i].wallet_id, amount[i].reward_type_id, amount[i].reward_value);
                    }
                    else
                    {
                        strSql = string.Format("UPDATE mywallet_balance_current SET gained_pending_value=0, balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", amount[i].wallet_id, amount[i].reward_type_id, amount[i].reward_value);
                        strSql2 = string.Format("UPDATE mywallet_balance SET gained_pending_value=0, balance_pending_value = balance_pending_value-({2}) WHERE wallet_id = {0} and reward_type_id = {1};", amount[i].wallet_id, amount[i].reward_type_id, amount[i].reward_value);
                    }
                    ExecuteQuery(strSql);
                    ExecuteQuery(strSql2);
                }
            }
            // Returns the header id as passed, also when it was 0 and nothing was reversed.
            return mywallet_reward_trans_header_id;
        }

        /// <summary>
        /// Reads the live rows of the mywallet_reward_trans_detail_temp table into the same entity
        /// type. No company or header filter is applied.
        /// </summary>
        public List<RewardTransactionDetail> GetTempTransactionDetails() {
            // string.Format with no arguments returns the text unchanged.
            string strSql = string.Format("select * from mywallet_reward_trans_detail_temp where is_deleted = false;");
            return QueryContext<RewardTransactionDetail>(strSql).ToList();
        }


    }
}
