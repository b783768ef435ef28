using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.MyWallet;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    /// <summary>
    /// Triggers are only read and updated here; insert and delete SQL are empty strings, and update
    /// changes only the status column.
    /// </summary>
    public class EventTriggersRepository : DapperRepository<EventTriggers>
    {
        public EventTriggersRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public EventTriggersRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        #region Rules for SQL Queries
        /// <summary>
        /// Rules for Inserting/Updating SQL Queries
        /// 1) If you are doing Insert/Update API do not specify the SELECT * FROM
        /// 2) If you are doing Read APIs SELECT * FROM queries will be automatically added. 
        /// 3) Write the Query form from WHERE
        /// 4) If you need reference table for the foreign key, create a view and use that.
        /// 
        /// {where} - use this placeholder to craft dynamic where conditions in your sql
        /// {orderby} - use this placeholder to craft dynamic order by conditions in your sql
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mywallet_event_triggers {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mywallet_event_triggers {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                return @"";
            }
        }
        public override string updateSql
        {
            get
            {
                return @"UPDATE mywallet_event_triggers 
                            SET status=:status
                         WHERE id=:id
                            RETURNING id,event_title,status,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"";
            }
        }
        #endregion

        #region "EventTriggers"
        /// <summary>
        /// This always updates, so data.id must refer to an existing trigger; last_update and
        /// last_user are set on data but the update SQL writes only status.
        /// </summary>
        public EventTriggersDetail UpsertEventTriggers(EventTriggersDetail data, int personID, int companyID)
        {
            EventTriggers result = new EventTriggers();
            data.last_update = DateTime.Now;
            data.last_user = personID;
            result = new EventTriggers(data);
            result = this.Update(result);
            return new EventTriggersDetail(result);
        }

        /// <summary>
        /// Get Existing Trigger List
        /// </summary>
        /// <returns></returns>
        public EventTriggers GetExistingTriggerList(int company_id,int id)
        {
            EventTriggers result = new POCOs.MyWallet.EventTriggers();
            var sqlQuery = string.Empty;

            if (company_id != 0)
            {
                sqlQuery = String.Format(@"SELECT	* FROM mywallet_event_triggers where is_deleted = false and company_id = {0} and id = {1};", company_id,id);
                result = this.QueryContext<EventTriggers>(sqlQuery).FirstOrDefault();
            }
            return result;
        }
        public List<POCOs.Generic_DropdownList> GetTriggerEventList(int company_id)
        {
            List<POCOs.Generic_DropdownList> _items = new List<POCOs.Generic_DropdownList>();
            var sqlQuery = String.Format("SELECT id,event_title FROM mywallet_event_triggers WHERE company_id = {0} and is_deleted = false;", company_id);
            var _listReceived = this.QueryContext<EventTriggers>(sqlQuery).ToList();
            foreach (var dr in _listReceived.ToList())
            {
                _items.Add(new POCOs.Generic_DropdownList { value = dr.id, text = dr.event_title });
            }
            return _items;
        }
        #endregion "EventTriggers"
    }
}
