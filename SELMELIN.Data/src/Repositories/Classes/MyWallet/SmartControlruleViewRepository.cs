/*
 * Stores and edits the wallet's smart control rules. Reads and counts go through the
 * mywallet_smart_control_rule_view view, while inserts, updates and deletes go to the
 * mywallet_smart_control_rule table. The SQL templates are handed to the generic Dapper base,
 * which fills the {where}, {orderby} and paging placeholders and binds the colon-prefixed
 * parameters. UpsertRewardType picks insert or update by whether id is 0, and stamps the audit
 * fields before converting the detail to the row type. The other methods each write one column by
 * id with inline SQL: the soft-delete flag, the active flag, or one of the two validity dates.
 */
using System;
using System.Globalization;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;

namespace SELMELIN.Data.Repositories.Classes.MyWallet {
    /// <summary>
    /// Typed on SmartControlerule; both constructors pass the connection or context and the key
    /// column name to the base unchanged.
    /// </summary>
    public class SmartControlruleViewRepository:DapperRepository<SmartControlerule> {
        public SmartControlruleViewRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) {
        }
        public SmartControlruleViewRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) {
        }

        public override string selectSql {
            get {
                // The view is read with SELECT *, so the row type has to map whatever columns the
                // view exposes.
                return @"SELECT	* FROM mywallet_smart_control_rule_view {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql {
            get {
                return @"SELECT count(id) FROM mywallet_smart_control_rule_view {where};";
            }
        }

        public override string insertSql {
            get {
                // The insert does not use any dates the row carries for rule_valid_from,
                // rule_valid_to, reward_valid_from, reward_valid_to, create_date and last_update.
                // Each is stamped with the database now(), so a new rule starts with both validity
                // ranges collapsed to the insert moment. RETURNING yields the stored row,
                // including the generated id.
                return @"INSERT INTO mywallet_smart_control_rule(title,description, is_active , order_no , event_trigger_id , rule_valid_from, rule_valid_to , action ,rewardtype_group_id,rewardtype_id ,amount ,reward_valid_from,reward_valid_to,target,create_date,create_user,last_update,last_user,company_id,is_deleted,reward_type_group_id)
           VALUES (:title,:description,:is_active,:order_no,:event_trigger_id ,now(),now(),:action,:rewardtype_group_id,:rewardtype_id,:amount,now(),now(),:target,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:reward_type_group_id)
          RETURNING id,title,description, is_active , order_no , event_trigger_id , rule_valid_from, rule_valid_to , action ,rewardtype_group_id,rewardtype_id ,amount ,reward_valid_from,reward_valid_to,target,create_date,create_user,last_update,last_user,company_id,is_deleted,reward_type_group_id;";
            }
        }

        public override string updateSql {
            get {
                // Only title, description, reward_type_group_id, last_update and last_user are written on update.
                // Activation, dates, amount and the creation columns keep their stored values.
                return @"UPDATE mywallet_smart_control_rule 
                            SET title=:title, description=:description, reward_type_group_id=:reward_type_group_id, last_update=:last_update, last_user=:last_user
                         WHERE id=:id
                            RETURNING id,title,description,create_date,create_user,last_update,last_user,company_id,is_deleted,reward_type_group_id;";
            }
        }

        public override string deleteSql {
            get {
                // Removes the row outright, whereas DeleteRewardType below only sets is_deleted.
                return @"DELETE FROM mywallet_smart_control_rule WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 means a new rule. Company, creator and the deleted flag are set only on that
        /// path, so an update does not move a rule to another company. The caller's object is
        /// changed in place, and the returned detail is built from the row the database returned,
        /// not from the input.
        /// </summary>
        public SmartControleruleDetail UpsertRewardType(SmartControleruleDetail data, int personID, int companyID)
        {
            SmartControlerule tempData = new SmartControlerule();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                tempData = new SmartControlerule(data);

                tempData = this.Insert(tempData);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                tempData = new SmartControlerule(data);
                tempData = this.Update(tempData);
            }

            return new SmartControleruleDetail(tempData);
        }

        public int DeleteRewardType(int id)
        {
            string sqlCommand = string.Empty;
            if (id != 0)
            {
                // Flags the row instead of deleting it. The id is echoed back even when it is 0
                // and no statement ran.
                sqlCommand = string.Format("UPDATE mywallet_smart_control_rule SET is_deleted = true WHERE id = {0};", id);
                this.ExecuteQuery(sqlCommand);
            }
            return id;
        }


        public bool UpsertBuklAction(int id, bool status)
        {
            string sqlCommand = string.Empty;
            if (id != 0)
            {
                // A bool formats as True or False, which PostgreSQL accepts as boolean literals.
                // The method reports true whether or not a row matched.
                sqlCommand = string.Format("UPDATE mywallet_smart_control_rule SET is_active = {1} WHERE id = {0};", id, status);
                this.ExecuteQuery(sqlCommand);
            }
            return true;
        }

        public bool UpsertBuklActionDate(int id,DateTime date, int action_id)
        {
            string sqlCommand = string.Empty;
            if (id != 0)
            {
                // action_id 1 sets the start of the rule's validity and 2 sets its end.
                if(action_id == 1)
                {
                    // The date goes in as ISO 8601 text via the invariant culture and
                    // is cast to timestamptz. PostgreSQL must be able to parse that format.
                    sqlCommand = string.Format("UPDATE mywallet_smart_control_rule SET rule_valid_from = cast('{1}' as timestamp with time zone) WHERE id = {0};", id, date.ToString("o", CultureInfo.InvariantCulture));

                }
                else if(action_id==2)
                {
                    sqlCommand = string.Format("UPDATE mywallet_smart_control_rule SET rule_valid_to = cast('{1}' as timestamp with time zone) WHERE id = {0};", id, date.ToString("o", CultureInfo.InvariantCulture));

                }
                this.ExecuteQuery(sqlCommand);
            }
            return true;
        }
    }
}
