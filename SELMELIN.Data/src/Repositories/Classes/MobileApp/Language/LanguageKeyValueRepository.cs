/*
 * Reads and writes per-company translations of mobile app static texts, one row per text and
 * language in mobile_app_language_key_value. The SQL properties give the generic DapperRepository
 * base its select, count, insert, update and delete statements, and the hand-written methods build
 * on them. GetLanguageKeyValuesByKeyId lists every active language for one text, with id 0 where
 * no translation exists yet. UpserLanguageKeyValue then inserts rows whose id is 0 and updates the
 * rest. Audit columns are stamped in C# before the write, not by the SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MobileApp.Language;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Repositories.Classes.MobileApp.Language
{
    public class LanguageKeyValueRepository : DapperRepository<LanguageKeyValue>
    {
        public LanguageKeyValueRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }
        public LanguageKeyValueRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        #region -- Dapper Queries --

        #region -- Select Clause --

        /// <summary>
        /// Template with braced slots for the filter, sort and paging parts; the text is not
        /// runnable SQL until those slots are replaced.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mobile_app_language_key_value {where} {orderby} {page_offset} {page_limit};";
            }
        }

        #endregion

        #region -- Count Clause --

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mobile_app_language_key_value {where};";
            }
        }

        #endregion


        #region -- Insert Clause --

        public override string insertSql
        {
            get
            {
                // RETURNING * sends back the stored row, including the id the database assigns, so
                // Insert can return the saved entity.
                return @"INSERT INTO mobile_app_language_key_value(mobile_app_language_static_text_id,language_id,value,is_used,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:mobile_app_language_static_text_id,:language_id,:value,:is_used,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted)
                        RETURNING *;";
            }
        }

        #endregion


        #region -- Update Clause --

        public override string updateSql
        {
            get
            {
                // company_id, create_date, create_user and is_deleted are not in the SET list, so
                // an update keeps their first written values whatever the incoming object holds.
                return @"UPDATE mobile_app_language_key_value 
                            SET mobile_app_language_static_text_id=:mobile_app_language_static_text_id,
                                language_id=:language_id,
                                value=:value,
                                is_used=:is_used,
                                last_update=:last_update,
                                last_user=:last_user
                         WHERE id=:id
                            RETURNING *;";
            }
        }

        #endregion

        #region -- Delete Clause --

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mobile_app_language_key_value WHERE id=:id;";
            }
        }

        #endregion

        #endregion 

        /// <summary>
        /// Filters by company as well as id, so an id belonging to another company yields the
        /// default result (null for a class) instead of that row.
        /// </summary>
        public LanguageKeyValueDetail GetLanguageKeyValue(int translationID, int companyID)
        {
            string sql = string.Format(@"SELECT * FROM mobile_app_language_key_value WHERE id = {0} AND company_id = {1};", translationID, companyID);

            return QueryContext<LanguageKeyValueDetail>(sql).FirstOrDefault();
        }

        /// <summary>
        /// An id of 0 marks a new row: company, creator, both timestamps and last user are stamped
        /// onto data itself, so the caller's object changes too. Any other id updates that row with
        /// only last_update and last_user refreshed. Both branches convert to the stored entity and
        /// back, so the returned detail reflects what the database returned. Times come from
        /// DateTime.Now, the server's local clock.
        /// </summary>
        public LanguageKeyValueDetail UpserLanguageKeyValue(LanguageKeyValueDetail data, int personID, int companyID)
        {
            LanguageKeyValue _result = new LanguageKeyValue();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                _result = new LanguageKeyValue(data);
                _result = this.Insert(_result);
            }
            else
            {
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                _result = new LanguageKeyValue(data);
                _result = this.Update(_result);
            }
            
            return new LanguageKeyValueDetail(_result);
        }

        public List<LanguageKeyValueDetail> GetLanguageKeyValuesByKeyId(int keyID, int companyID)
        {
            // Starts from sys_mobile_language so every active language appears even without a
            // translation; the join's extra conditions sit in ON, not WHERE, so a missing, deleted
            // or other-company translation gives value '' and id 0 instead of dropping the
            // language. For example, three active languages with a translation in one give three
            // rows, two with id 0, which UpserLanguageKeyValue treats as inserts. language_id
            // comes from the language table, so it is set on every row, but the static text id is
            // not selected.
            string sql = string.Format(@"SELECT 
	                                        sml.language_id, 
	                                        sml.language_code, 
	                                        sml.language_title,
	                                        CASE WHEN malkv IS NULL THEN '' ELSE malkv.value END AS value,
	                                        CASE WHEN malkv IS NULL THEN 0 ELSE malkv.id END AS id
                                        FROM sys_mobile_language sml 
                                        LEFT JOIN mobile_app_language_key_value malkv 
                                        ON malkv.language_id = sml.language_id 
                                            AND malkv.mobile_app_language_static_text_id = {0} 
                                            AND malkv.company_id = {1} 
                                            AND malkv.is_deleted = false
                                        WHERE sml.is_active = true;", keyID, companyID);

            return QueryContext<LanguageKeyValueDetail>(sql).ToList();
        }
    }
}
