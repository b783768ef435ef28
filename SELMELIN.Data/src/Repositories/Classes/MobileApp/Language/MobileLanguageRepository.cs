/*
 * Reads and saves the mobile app's language list and builds that app's key/value translation table
 * for one company. The languages are keyed by language_id in updates, deletes and lookups.
 * GetMobileLanguageTranslations pairs every static text with every language and uses the company's
 * override when one exists, otherwise the default name. An optional sync date limits the result to
 * recently changed rows.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MobileApp.Language;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.MobileApp.Language
{
    public class MobileLanguageRepository : DapperRepository<MobileLanguage>
    {
        #region Constructor
        public MobileLanguageRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public MobileLanguageRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }
        #endregion Constructor

        #region Inventory overrides

        public override string selectSql
        {
            get
            {
                // The {where}, {orderby}, {page_offset} and {page_limit} tokens are left in the
                // text as placeholders.
                return @"SELECT	* FROM sys_mobile_language {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM sys_mobile_language {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // RETURNING * gives back the stored row, including its generated key.
                return @"INSERT INTO sys_mobile_language(language_code, language_title, is_active)
						VALUES (:language_code, :language_title, :is_active)
                        RETURNING *;";
            }
        }
        public override string updateSql
        {
            get
            {
                return @"UPDATE sys_mobile_language 
                            SET language_code=:language_code,
                                language_title=:language_title,
                                is_active=:is_active
                         WHERE language_id=:language_id
                            RETURNING *;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM sys_mobile_language WHERE language_id=:language_id;";
            }
        }


        #endregion Inventory overrides

        /// <summary>
        /// Get all mobile app languages
        /// </summary>
        /// <returns></returns>
        public List<MobileLanguageDetail> GetMobileLanguages()
        {
            // With no arguments, string.Format returns the text unchanged.
            string sql = string.Format("SELECT * FROM sys_mobile_language;");
            return QueryContext<MobileLanguageDetail>(sql).ToList();
        }

        /// <summary>
        /// Get a mobile  language by ID.
        /// </summary>
        /// <param name="language_id"></param>
        /// <returns></returns>
        public MobileLanguageDetail GetMobileLanguage(int language_id)
        {
            string sql = string.Format("SELECT * FROM sys_mobile_language WHERE language_id = {0};", language_id);
            return QueryContext<MobileLanguageDetail>(sql).FirstOrDefault();
        }


        /// <summary>
        /// Upsert a mobile language
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public MobileLanguageDetail UpserLanguageStaticText(MobileLanguageDetail data)
        {
            MobileLanguage row = new MobileLanguage();

            // A language_id of 0 inserts a new language; any other value updates the row with that
            // id.
            if (data.language_id == 0)
            {
                row = new MobileLanguage(data);
                row = this.Insert(row);
            }
            else
            {
                row = new MobileLanguage(data);
                row = this.Update(row);
            }

            return new MobileLanguageDetail(row);
        }

        /// <summary>
        /// GET translations for a mobile app language
        /// </summary>
        /// <param name="company_id"></param>
        /// <param name="sync_date_string"></param>
        /// <returns></returns>
        public List<MobleLanaguageTranslationKeyValueDetailDTO> GetMobileLanguageTranslations(int company_id, string sync_date_string)
        {
            // The cross join yields one row per static text and language. For example, 2 texts and
            // 3 languages give 6 rows. The left join attaches only the given company's overrides,
            // and the CASE falls back to the static text's name when there is none.
            var sql = string.Format(@"SELECT maplst.code AS key, 
                                                CASE WHEN malkv IS NOT NULL THEN malkv.value ELSE maplst.name END AS value,
                                                sml.language_id
                                                FROM mobile_app_language_static_text maplst
                                                CROSS JOIN sys_mobile_language sml
                                                LEFT OUTER JOIN mobile_app_language_key_value malkv 
                                                ON malkv.mobile_app_language_static_text_id = maplst.id
                                                AND malkv.language_id = sml.language_id
                                                AND malkv.company_id = {0}", company_id);

            // With no sync string, every pair is returned. Otherwise a WHERE clause is appended to
            // the joined query.
            if (!string.IsNullOrEmpty(sync_date_string))
            {
                DateTime sync_date;
                // If the string does not parse, sync_date keeps DateTime.MinValue, and that value
                // is what the filter compares against.
                DateTime.TryParse(sync_date_string, out sync_date);
                // A row passes if either its override or its static text was created or updated
                // after the sync date. Rows without an override depend only on the static text's
                // dates, because comparisons on the null override columns are not true.
                sql = string.Format(@"{0} WHERE malkv.create_date > '{1}' OR malkv.last_update > '{1}' OR maplst.create_date > '{1}' OR maplst.last_update > '{1}';", sql, sync_date);
            }

            return QueryContext<MobleLanaguageTranslationKeyValueDetailDTO>(sql).ToList();
        }


    }
}
