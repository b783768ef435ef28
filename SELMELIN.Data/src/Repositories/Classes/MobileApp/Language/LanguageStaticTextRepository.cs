/*
 * Manages the per-company list of static text keys that the mobile app translates. The generic
 * select and count read mobile_app_language_translation_view, while insert, update and delete
 * write the mobile_app_language_static_text table, and GetLanguageStaticText reads that table
 * directly. UpserLanguageStaticText picks insert or update from the id and stamps the audit fields
 * before handing the entity to the base repository.
 */
using System;
using System.Linq;
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MobileApp.Language;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Repositories.Classes.MobileApp.Language
{
    public class LanguageStaticTextRepository : DapperRepository<LanguageStaticText>
    {
        public LanguageStaticTextRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }
        public LanguageStaticTextRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        #region -- Dapper Queries --

        #region -- Select Clause --

        public override string selectSql
        {
            get
            {
                // Reads the view rather than the table the writes target, so listed rows carry
                // whatever columns the view provides.
                return @"SELECT	* FROM mobile_app_language_translation_view {where} {orderby} {page_offset} {page_limit};";
            }
        }

        #endregion

        #region -- Count Clause --

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mobile_app_language_translation_view {where};";
            }
        }

        #endregion


        #region -- Insert Clause --

        public override string insertSql
        {
            get
            {
                // RETURNING names the columns explicitly, so a column added to the table is not
                // returned until it is listed here and in the update.
                return @"INSERT INTO mobile_app_language_static_text(code,name,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:code,:name,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted)
                        RETURNING id,code,name,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        #endregion


        #region -- Update Clause --

        public override string updateSql
        {
            get
            {
                // Only code, name and the last-update pair change; company, creation fields and
                // is_deleted keep their inserted values.
                return @"UPDATE mobile_app_language_static_text 
                            SET code=:code,
                                name=:name,
                                last_update=:last_update,
                                last_user=:last_user
                         WHERE id=:id
                            RETURNING id,code,name,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        #endregion

        #region -- Delete Clause --

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mobile_app_language_static_text WHERE id=:id;";
            }
        }

        #endregion

        #endregion 

        /// <summary>
        /// Returns the default (null for a class) when the key does not exist or belongs to another
        /// company.
        /// </summary>
        public LanguageStaticTextDetail GetLanguageStaticText(int keyID, int companyID)
        {
            string sql = string.Format(@"SELECT * FROM mobile_app_language_static_text WHERE id = {0} AND company_id = {1};", keyID, companyID);

            return QueryContext<LanguageStaticTextDetail>(sql).FirstOrDefault();
        }

        /// <summary>
        /// id 0 inserts with company, creator and both timestamps set on data; any other id updates
        /// with only last_update and last_user refreshed. The returned detail is rebuilt from the
        /// row the database sent back.
        /// </summary>
        public LanguageStaticTextDetail UpserLanguageStaticText(LanguageStaticTextDetail data, int personID, int companyID)
        {
            LanguageStaticText _result = new LanguageStaticText();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                _result = new LanguageStaticText(data);
                _result = this.Insert(_result);


            }
            else
            {
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                _result = new LanguageStaticText(data);
                _result = this.Update(_result);
            }
            return new LanguageStaticTextDetail(_result);
        }
    }
}
