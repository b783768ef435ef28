/*
 * Handles the links between wallet entries and their targets in mywallet_entries_targets, the same
 * table EnteriesTargetRepository uses but with a column set that has no target_type.
 * UpsertMyWalletEntriesTargets stamps audit fields and picks Insert or Update by id.
 * DeleteMyWalletEntriesTargets and UpdateOrder each run one UPDATE. The first GetTargets overload
 * searches the person table for candidate targets, while the second overload and GetAll read this
 * table for one entry.
 */
using SynoTo.Data.Dapper;
using Npgsql;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet
{
    public class MyWalletTargetsRepository : DapperRepository<MyWalletEntriesTargets>
    {
        #region Constructor

        public MyWalletTargetsRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public MyWalletTargetsRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        #endregion Constructor

        #region SQL

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mywallet_entries_targets {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_entries_targets {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(), so the DateTime.Now values set in
                // the upsert are not stored; target_type is not written by this statement.
                return @"INSERT INTO mywallet_entries_targets(mywallet_entries_id, target_id, create_date, create_user, last_update, last_user, company_id, is_deleted, type, order_no)
						VALUES (:mywallet_entries_id, :target_id, now(), :create_user, now(), :last_user, :company_id, :is_deleted, :type,:order_no)
                        RETURNING id,mywallet_entries_id, target_id, create_date, create_user, last_update, last_user, company_id, is_deleted, type,order_no;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Unlike EnteriesTargetRepository, is_deleted is in SET, so an update writes
                // whatever flag data carries, and on the update path UpsertMyWalletEntriesTargets
                // leaves that flag as the caller set it; last_update comes from the parameter.
                return @"UPDATE mywallet_entries_targets 
                            SET 
                                mywallet_entries_id=:mywallet_entries_id, 
                                target_id=:target_id,  
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted,
                                type=:type,
                                order_no=:order_no
                         WHERE id=:id
                            RETURNING id,mywallet_entries_id, target_id, value, create_date, create_user, last_update, last_user, company_id, is_deleted, type,order_no;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mywallet_entries_targets WHERE id=:id;";
            }
        }

        #endregion SQL

     /// <summary>
     /// Upserts the mywallet entries targets.
     /// </summary>
     /// <param name="data">The data.</param>
     /// <param name="personID">The person identifier.</param>
     /// <param name="companyID">The company identifier.</param>
     /// <returns></returns>
        public MyWalletEntriesTargetsDetail UpsertMyWalletEntriesTargets(MyWalletEntriesTargetsDetail data, int personID, int companyID)
        {

            MyWalletEntriesTargets mywalletentriestargets = new MyWalletEntriesTargets();

            // An id of 0 inserts; any other id updates.
            if (data.id == 0)
            {
                // Only a new row gets company_id, the create_* fields and is_deleted false; these
                // writes also change the caller's object.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                mywalletentriestargets = new MyWalletEntriesTargets(data);
                mywalletentriestargets = Insert(mywalletentriestargets);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                mywalletentriestargets = new MyWalletEntriesTargets(data);
                mywalletentriestargets = Update(mywalletentriestargets);
            }

            // Built from the entity that Insert or Update returned.
            return new MyWalletEntriesTargetsDetail(mywalletentriestargets);
        }

        /// <summary>
        /// Deletes the mywallet entries targets.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public int DeleteMyWalletEntriesTargets(int id)
        {
            string query = string.Empty;

            if (id != 0)
            {
                // Matches mywallet_entries_id, so the id passed is an entry id and every target of
                // that entry is flagged; an id of 0 does nothing and is returned unchanged.
                query = string.Format(@"UPDATE mywallet_entries_targets SET is_deleted = true WHERE mywallet_entries_id = {0};", id);
                ExecuteQuery(query);
            }
            return id;
        }

        ///<summary>
        ///Gets the targets.
        ///</summary>
        ///<param name="username">The username.</param>
        ///<param name="type">The type.</param>
        ///<returns></returns>
        public List<MyWalletEntriesTargetsDetail> GetTargets(string username, int type)
        {
            string Query = string.Empty;
            // Single quotes are doubled so the text stays inside the '...' literal of the LIKE
            // pattern, and null becomes empty, so '%%' matches every activated person; a % or _ in
            // the text still acts as a wildcard, e.g. "a_n" matches both "ann" and "ain".
            username = (username ?? string.Empty).Replace("'", "''");

            // Types 1 and 2 run the same statement: activated persons whose username contains the
            // text, ordered by person_id.
            if (type == 1)
            {
                Query = Query = string.Format(@"select username as person_name, person_id as person_id from person where activated = 1 and username like '%{0}%' order by person_id asc;", username);
            }
            else if(type == 2)
            {
                Query = Query = string.Format(@"select username as person_name, person_id as person_id from person where activated = 1 and username like '%{0}%' order by person_id asc;", username);
            }
            else if (type == 3)
            {
                // Type 3 keeps only persons linked through company_store_users to a store of the
                // logged-in user's company, read from CurrentProfile.LoginUser.company; DISTINCT
                // removes the repeats that a person in several such stores would produce.
                Query = Query = string.Format(@"select distinct username as person_name, person_id as person_id from person join company_store_users s on s.user_id = person.person_id join company_stores cs on cs.store_id = s.store_id where activated = 1 and username like '%{0}%' and cs.company_id = {1} order by person_id asc;", username, CurrentProfile.LoginUser.company);
            }
             // Only types 1, 2 and 3 build a statement.
             return QueryContext<MyWalletEntriesTargetsDetail>(Query).ToList();
        }

        /// <summary>
        /// Gets the targets.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <returns></returns>
        public List<MyWalletEntriesTargetsDetail> GetTargets(int id, int companyID)
        {
            try
            {
                // An id of 0 or below returns this empty list without a query.
                List<MyWalletEntriesTargetsDetail> list = new List<MyWalletEntriesTargetsDetail>();
                if (id > 0)
                {
                    // Every target of the entry is returned, those with is_deleted true included,
                    // in no set order.
                    string Query = $@"SELECT c.* FROM mywallet_entries_targets c WHERE mywallet_entries_id = " + id;
                    list = this.QueryContext<MyWalletEntriesTargetsDetail>(Query).ToList();
                }

                return list;
            }
            catch (Exception ex)
            {
                // On an exception the message is logged and null is returned, so callers can get
                // rows, an empty list, or null.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SmartControlRuleRepository:GetTargets", "id: " + id);
                return null;
            }
        }

        /// <summary>
        /// Updates the order.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="order">The order identifier.</param>
        public void UpdateOrder(int id, int order)
        {
            string query = string.Empty;

            if (id != 0)
            {
                // An id of 0 does nothing; the format puts order in {0} and id in {1}, e.g. id 7
                // and order 2 run SET order_no = 2 WHERE id = 7.
                query = string.Format(@"UPDATE mywallet_entries_targets SET order_no = {0} WHERE id = {1};", order, id);
                ExecuteQuery(query);
            }
        }

        /// <summary>
        /// Gets all.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="sortby">The sortby.</param>
        /// <param name="order">The order.</param>
        /// <returns></returns>
        public List<MyWalletEntriesTargetsDetail> GetAll(int id, string sortby, string order)
        {
            // sortby ends up as a double-quoted identifier, so its inner double quotes are doubled
            // and it must match the column name exactly, case included, as PostgreSQL treats
            // quoted names; e.g. "order_no" works but "Order_No" does not.
            sortby = (sortby ?? string.Empty).Replace("\"", "\"\"");
            // Anything other than "desc", in any letter case, becomes "asc", so only these two
            // words reach the ORDER BY.
            order = string.Equals(order, "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
            // Only non-deleted targets of the entry are returned, e.g. id 5, "order_no" and "DESC"
            // give WHERE mywallet_entries_id = 5 ... ORDER BY "order_no" desc.
            string Query = string.Format(@"select * from mywallet_entries_targets WHERE mywallet_entries_id = {0} and is_deleted=false ORDER BY ""{1}"" {2};", id, sortby, order);
            return QueryContext<MyWalletEntriesTargetsDetail>(Query).ToList();
        }
    }
}
