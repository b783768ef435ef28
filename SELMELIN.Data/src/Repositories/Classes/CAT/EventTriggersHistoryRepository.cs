using System;
using System.Linq;
using SELMELIN.POCOs.MyWallet;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    /// <summary>
    /// This repository is insert-only; update and delete SQL are empty strings.
    /// </summary>
    public class EventTriggersHistoryRepository : DapperRepository<EventTriggers_History>
    {
        public EventTriggersHistoryRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public EventTriggersHistoryRepository(DapperContext ctx, string keyColumn)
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
                return @"SELECT	* FROM mywallet_event_triggers_history {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mywallet_event_triggers_history {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mywallet_event_triggers_history(changed_at_row,prev_status,changed_status,modification_date,modify_by,company_id)
						VALUES (:changed_at_row,:prev_status,:changed_status,now(),:modify_by,:company_id)
                        RETURNING id,changed_at_row,prev_status,changed_status,modification_date,modify_by,company_id;";
            }
        }
        public override string updateSql
        {
            get
            {
                return @"";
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

        #region "EventTriggers_History"
        /// <summary>
        /// Despite the name, this always inserts a new history row, and modification_date is set
        /// again by now() in the SQL.
        /// </summary>
        public EventTriggers_HistoryDetail UpsertEventTriggers(EventTriggers_HistoryDetail data, int personID, int companyID)
        {
            EventTriggers_History result = new EventTriggers_History();
            data.modification_date = DateTime.Now;
            data.modify_by = personID;
            // company_id and modify_by come from the caller, so any value already in data is
            // overwritten.
            data.company_id = companyID;
            result = new EventTriggers_History(data);
            result = this.Insert(result);
            return new EventTriggers_HistoryDetail(result);
        }
        #endregion "EventTriggers_History"
    }
}
