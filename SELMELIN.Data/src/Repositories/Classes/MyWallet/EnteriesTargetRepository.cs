/*
 * Maps the mywallet_entries_targets table for DapperRepository through the overridden SQL
 * properties, and adds three methods on top of them. UpsertTarget stamps audit fields on the
 * caller's detail object and then picks Insert or Update by its id. DeleteTarget soft-deletes by
 * flagging rows instead of running deleteSql. GetTargetList turns a company's live rows into
 * dropdown items.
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
    public class EnteriesTargetRepository: DapperRepository<EnteriesTarget>
    {
         #region Constructor

        public EnteriesTargetRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public EnteriesTargetRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        #endregion Constructor

        #region SQL

        public override string selectSql
        {
            get
            {
                // The {where}, {orderby}, {page_offset} and {page_limit} tokens are not SQL and
                // have to be replaced before the text can run; countSql carries the same {where}
                // token over the same table.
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
                // create_date and last_update come from now() on the server, so the DateTime.Now
                // values UpsertTarget puts on those fields are not the ones stored; RETURNING
                // hands back the saved row with its new id.
                return @"INSERT INTO mywallet_entries_targets(target_type,target_id,create_date,create_user,last_update,last_user,company_id,is_deleted,mywallet_entries_id,type,order_no)
						VALUES (:target_type,:target_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:mywallet_entries_id,:type,:order_no)
                        RETURNING id,target_type,target_id,create_date,create_user,last_update,last_user,company_id,is_deleted,mywallet_entries_id,type,order_no;";
            }
        }

        public override string updateSql
        {
            get
            {
                // company_id, is_deleted, mywallet_entries_id and the create_* columns are not in
                // SET, so an update keeps their stored values; last_update comes from the
                // parameter here, not from now().
                return @"UPDATE mywallet_entries_targets 
                            SET target_type=:target_type, target_id=:target_id ,last_update =:last_update,last_user =:last_user,type=:type,order_no=:order_no
                         WHERE id=:id
                            RETURNING id,target_type,target_id,create_date,create_user,last_update,last_user,company_id,is_deleted,mywallet_entries_id,type,order_no;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // A hard delete of one row by id; DeleteTarget flags rows instead.
                return "DELETE FROM mywallet_entries_targets WHERE id=:id;";
            }
        }

        #endregion

        #region --Methods--

        /// <summary>
        /// Upserts the target.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="personID">The person identifier.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <returns></returns>
        public EnteriesTarget_Detail UpsertTarget(EnteriesTarget_Detail data, int personID, int companyID)
        {

            EnteriesTarget target = new EnteriesTarget();

            // An id of 0 means a new row; any other value, negative included, goes to Update,
            // which matches on id.
            if (data.id == 0)
            {
                // These assignments change the caller's data object as well as feeding the new
                // entity.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
          

                target = new EnteriesTarget(data);
                target = Insert(target);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                target = new EnteriesTarget(data);
                target = Update(target);
            }

            // The result is built from the entity that Insert or Update returned, not from data.
            return new EnteriesTarget_Detail(target);
        }

        /// <summary>
        /// Deletes the target.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public int DeleteTarget(int id)
        {
            string query = string.Empty;

            if (id != 0)
            {
                // The match is on mywallet_entries_id, so the id passed is an entry id and one
                // call flags every target of that entry; an id of 0 skips the query and is
                // returned unchanged.
                query = string.Format(@"UPDATE mywallet_entries_targets SET is_deleted = true WHERE mywallet_entries_id = {0};", id);
                ExecuteQuery(query);
            }
            return id;
        }

        /// <summary>
        /// Gets the target list.
        /// </summary>
        /// <param name="company_id">The company identifier.</param>
        /// <returns></returns>
        public List<Generic_DropdownList> GetTargetList(int company_id)
        {
            List<Generic_DropdownList> target_list = new List<Generic_DropdownList>();
            // Only this company's rows with is_deleted false are listed, in whatever order the
            // database returns them since there is no ORDER BY; no rows gives an empty list.
            string Query = string.Format(@"SELECT id,target_type FROM mywallet_entries_targets WHERE company_id = {0} and is_deleted = false;", company_id);

            foreach (var item in QueryContext<EnteriesTarget_Detail>(Query).ToList())
            {
                target_list.Add(new Generic_DropdownList
                {
                    value = item.id,
                    text = item.target
                });
            }
            return target_list;
        }

        #endregion
    }
}
