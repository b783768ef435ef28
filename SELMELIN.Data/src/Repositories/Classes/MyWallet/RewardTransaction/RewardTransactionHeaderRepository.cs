/*
 * Saves and reads reward-transaction headers, lists their detail rows, and turns user, role,
 * store, store-group and reward-type names into keys. UpsertRewardTransactionHeader picks insert
 * or update from the id, stamps audit fields, and passes a RewardTransactionHeader to the
 * inherited Insert or Update before wrapping the result back into a detail object. The dropdown
 * lists and the Excel-import lookups share one key scheme: "u_", "r_", "s_" or "d_" followed by
 * the row id. The import lookups take their company from CurrentProfile.LoginUser.company, while
 * the other queries that filter by company take it as an argument.
 */
using SynoTo.Data.Dapper;
using Dapper;
using Npgsql;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction
{
    /// <summary>
    /// Reads go through mywallet_reward_transaction_view while writes target
    /// mywallet_reward_trans_header, so any {where} or {orderby} text used with selectSql or
    /// countSql must name columns of the view.
    /// </summary>
    public class RewardTransactionHeaderRepository : SynoTo.Data.Dapper.DapperRepository<POCOs.MyWallet.RewardTransaction.RewardTransactionHeader>
    {
        public RewardTransactionHeaderRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {

        }
        public RewardTransactionHeaderRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql => "SELECT	* FROM mywallet_reward_transaction_view {where} {orderby} {page_offset} {page_limit};";
        public override string countSql => "SELECT count(id) FROM mywallet_reward_transaction_view {where};";
        /// <summary>
        /// The VALUES list uses now() for create_date and last_update, so the database clock sets
        /// those two columns rather than the DateTime.Now values from the upsert; RETURNING yields
        /// the stored row with its new id.
        /// </summary>
        public override string insertSql => @"INSERT INTO mywallet_reward_trans_header(title,comment,module_id,transaction_date,transaction_type,create_date,create_user,last_update,last_user,company_id,is_deleted,poi_id)
						VALUES (:title,:comment,:module_id,:transaction_date,:transaction_type,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:poi_id)
                        RETURNING id,title,comment,module_id,transaction_date,transaction_type,create_date,create_user,last_update,last_user,company_id,is_deleted,poi_id;";
        /// <summary>
        /// The SET list leaves company_id, create_date, create_user and is_deleted as stored, so
        /// this statement cannot move a header to another company or clear its deleted flag.
        /// </summary>
        public override string updateSql => @"UPDATE mywallet_reward_trans_header 
                            SET title=:title,
                                comment=:comment,
                                module_id=:module_id,
                                transaction_date=:transaction_date,
                                transaction_type=:transaction_type,
                                last_update=now(),
                                last_user=:last_user,
                                poi_id=:poi_id
                         WHERE id=:id
                            RETURNING id,title,comment,module_id,transaction_date,transaction_type,create_date,create_user,last_update,last_user,company_id,is_deleted,poi_id;";
        /// <summary>
        /// This removes the row outright, whereas DeleteRewardTransactionHeader only flags it.
        /// </summary>
        public override string deleteSql => "DELETE FROM mywallet_reward_trans_header WHERE id=:id;";

        /// <summary>
        /// An id of 0 means a new header: company, creator, timestamps and is_deleted = false are
        /// filled in before inserting. Any other id updates that row, refreshing only last_update
        /// and last_user.
        /// </summary>
        public RewardTransactionHeaderDetail UpsertRewardTransactionHeader(RewardTransactionHeaderDetail data, int personID, int companyID)
        {
            RewardTransactionHeader obj = new RewardTransactionHeader();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                obj = new RewardTransactionHeader(data);
                obj = Insert(obj);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                obj = new RewardTransactionHeader(data);
                obj = Update(obj);
            }
            return new RewardTransactionHeaderDetail(obj);
        }

        /// <summary>
        /// Sets is_deleted = true instead of removing the row, so its detail rows are not touched.
        /// An id of 0 runs nothing; the id is returned either way, even when no row had it.
        /// </summary>
        public int DeleteRewardTransactionHeader(int id)
        {
            string Sql = string.Empty;
            if (id != 0)
            {
                Sql = string.Format("UPDATE mywallet_reward_trans_header SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(Sql);
            }
            return id;
        }

        /// <summary>
        /// Stores get value "s_" + store_id and text "s : " + description, and only active stores
        /// appear; store groups get "d_" and "d : ". For example, store 12 named "North" becomes
        /// value "s_12", text "s : North". The LIKE '%%' tests match any non-null value, so a row
        /// drops out only when both compared columns are null.
        /// </summary>
        public List<Generic_DropdownListString> Get_Teams_Target_List(int company_id)
        {
            List<Generic_DropdownListString> teams = new List<Generic_DropdownListString>();
            var sql = string.Format(@"select 's_' || store_id {1},'s : '|| description {2} from company_stores
                                                where active=true AND company_id = {0} AND(lower(description) like '%%' or store_code like '%%')
                                            UNION
                                            select 'd_' || store_group_id {1}, 'd : '|| description  {2} from company_store_group
                                                where company_id = {0} AND ( lower(group_code) like '%%' OR  lower(description) like '%%')",
                                                company_id, Functions.GetDoubleQuoteString("value"), Functions.GetDoubleQuoteString("text"));
            return QueryContext<Generic_DropdownListString>(sql).ToList();
        }

        /// <summary>
        /// People linked to the company through company_people become value "u_" + person_id with
        /// text "User : " + last_name; the company's roles follow as "r_" + role_id and "Role : " +
        /// description. UNION merges duplicate rows from the join into one item.
        /// </summary>
        public List<Generic_DropdownListString> Get_Users_Targer_List(int company_id)
        {
            List<Generic_DropdownListString> users = new List<Generic_DropdownListString>();
            var sql = string.Format(@"select 'u_' || u.person_id {1}, 'User : '|| u.last_name {2} FROM person u INNER JOIN company_people r ON u.person_id = r.person_id WHERE company_id = {0}
                                              UNION
                                              select 'r_' || role_id {1}, 'Role : '|| description as {2} from company_role where company_id = {0}", company_id, Functions.GetDoubleQuoteString("value"),
                                               Functions.GetDoubleQuoteString("text"));
            return QueryContext<Generic_DropdownListString>(sql).ToList();
        }

        /// <summary>
        /// Matching both id and company means an id from another company gives null. The table is
        /// read directly without an is_deleted filter, so a soft-deleted header is still returned.
        /// </summary>
        public RewardTransactionHeaderDetail GetTransaction(int id, int companyID)
        {
            var sql = string.Format(@"SELECT * FROM mywallet_reward_trans_header WHERE id = {0} AND company_id = {1};", id, companyID);
            return QueryContext<RewardTransactionHeaderDetail>(sql).FirstOrDefault();
        }

        /// <summary>
        /// wallet_id is joined to person.person_id; because both joins are inner, a detail row
        /// without a matching person or reward type is left out. Soft-deleted rows are excluded and
        /// the rest come in detail id order.
        /// </summary>
        public List<RewardTransactionDetail> GetTransactionDetails(int mywallet_reward_trans_header_id)
        {
            var sql = string.Format(@"select det.id id,det.mywallet_reward_trans_header_id, det.wallet_id, det.reward_type_id, p.username as user, reward.title as rewardtype, det.reward_value, det.transaction_status_id, 
                                            det.approval_status_id, det.comment from mywallet_reward_trans_detail det
                                            inner join person p on p.person_id =  det.wallet_id
                                            inner join mywallet_reward_type_header reward on reward.id = det.reward_type_id
                                            where mywallet_reward_trans_header_id = {0} and det.is_deleted = false order by det.id asc;", mywallet_reward_trans_header_id);
            return QueryContext<RewardTransactionDetail>(sql).ToList();
        }
        /// <summary>
        /// One idDTO comes back per matching detail row, so a header with several such rows appears
        /// several times.
        /// </summary>
        public List<idDTO> GetTransactionDetailsbyuseridandrewardid(string userid, string reward_type_id)
        {
            var user_id = Convert.ToInt32(userid);
            var Reward_Type_Id = Convert.ToInt32(reward_type_id);
            // Rows must match both the wallet and the reward type, and must not be deleted.
            // Convert.ToInt32 throws on non-numeric input and turns null
            // into 0.
            var sql = string.Format(@"select det.mywallet_reward_trans_header_id from mywallet_reward_trans_detail det
                                            inner join person p on p.person_id =  det.wallet_id
                                            inner join mywallet_reward_type_header reward on reward.id = det.reward_type_id
                                            where det.wallet_id = {0} and det.reward_type_id ={1}  and det.is_deleted = false order by det.id asc;", user_id, Reward_Type_Id);
            return QueryContext<idDTO>(sql).ToList();
        }

        /// <summary>
        /// The username is compared in lower case on both sides, and single quotes are doubled so
        /// the name stays inside the SQL literal: "O'Brien" is sent as 'o''brien'. The result
        /// carries a "u_" key in person_id and the username in user. Person rows are not filtered
        /// by company; with several matches the first row returned is used, and with none the
        /// result is null. A null str throws at ToLower.
        /// </summary>
        public RewardTransactionDetail GetSingleUser_ForExcelImport(string str)
        {
            var sql = string.Format(@"select 'u_' || person_id as person_id, username as user from person where lower(username) = '{0}';", str.ToLower().Replace("'", "''"));
            return QueryContext<RewardTransactionDetail>(sql).FirstOrDefault();
        }
        /// <summary>
        /// Same lookup among active roles of the logged-in user's company, giving an "r_" key.
        /// </summary>
        public RewardTransactionDetail Getperson_company_role_ForExcelImport(string str)
        {
            var sql = string.Format(@"select 'r_' || role_id as person_id, description as user from company_role where active = true and 
                                            company_id = {1} and lower(description) = '{0}';", str.ToLower().Replace("'", "''"), CurrentProfile.LoginUser.company);
            return QueryContext<RewardTransactionDetail>(sql).FirstOrDefault();
        }
        /// <summary>
        /// Same lookup among active stores of the current company, giving an "s_" key.
        /// </summary>
        public RewardTransactionDetail Getcompany_store_users_ForExcelImport(string str)
        {
            var sql = string.Format(@"select 's_' || store_id as person_id, description as user from company_stores where company_id = {1} and active= true and lower(description ) = '{0}';", str.ToLower().Replace("'", "''"), CurrentProfile.LoginUser.company);
            return QueryContext<RewardTransactionDetail>(sql).FirstOrDefault();
        }
        /// <summary>
        /// Same lookup among store groups of the current company, giving a "d_" key; no active flag
        /// is checked here.
        /// </summary>
        public RewardTransactionDetail Getcompany_store_group_users_ForExcelImport(string str)
        {
            var sql = string.Format(@"select 'd_' || store_group_id as person_id, description as user from company_store_group where company_id = {1} and  lower(description) = '{0}';", str.ToLower().Replace("'", "''"), CurrentProfile.LoginUser.company);
            return QueryContext<RewardTransactionDetail>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Matches a non-deleted reward type by title and returns the title in user and the type's
        /// id in id, with no prefix.
        /// </summary>
        public RewardTransactionDetail GetRewardType_ForExcelImport(string str)
        {
            var sql = string.Format(@"select title as user, id from mywallet_reward_type_header where is_deleted = false and company_id = {1} and lower(title) = '{0}';", str.ToLower().Replace("'", "''"), CurrentProfile.LoginUser.company);
            return QueryContext<RewardTransactionDetail>(sql).FirstOrDefault();
        }

        /// <summary>
        /// The list forms return only the matched name, one entry per matching row, so the count
        /// shows whether a name is missing, unique or shared.
        /// </summary>
        public List<RewardTransactionDetail> GetSingleUserList_ForExcelImport(string str)
        {
            var sql = string.Format(@"select username as user from person where lower(username) = '{0}';", str.ToLower().Replace("'", "''"));
            return QueryContext<RewardTransactionDetail>(sql).ToList();
        }
        public List<RewardTransactionDetail> Getperson_company_roleList_ForExcelImport(string str)
        {
            var sql = string.Format(@"select description as user from company_role where active = true and 
                                            company_id = {1} and lower(description) = '{0}';", str.ToLower().Replace("'", "''"), CurrentProfile.LoginUser.company);
            return QueryContext<RewardTransactionDetail>(sql).ToList();
        }
        public List<RewardTransactionDetail> Getcompany_store_usersList_ForExcelImport(string str)
        {
            var sql = string.Format(@"select description as user from company_stores where company_id = {1} and active= true and lower(description ) = '{0}';", str.ToLower().Replace("'", "''"), CurrentProfile.LoginUser.company);
            return QueryContext<RewardTransactionDetail>(sql).ToList();
        }
        public List<RewardTransactionDetail> Getcompany_store_group_usersList_ForExcelImport(string str)
        {
            var sql = string.Format(@"select description as user from company_store_group where company_id = {1} and  lower(description) = '{0}';", str.ToLower().Replace("'", "''"), CurrentProfile.LoginUser.company);
            return QueryContext<RewardTransactionDetail>(sql).ToList();
        }
    }
}
