/*
 * Reads and writes rows of the mag_my_product_custom_field_setting table for one company. The
 * overridden SQL templates use colon-prefixed parameters and are handed to the Dapper base
 * repository. The two custom methods instead build complete statements with the values written
 * into the text, then run them through QueryContext. The upsert picks INSERT or UPDATE from the
 * record's id and returns the row the database sends back through RETURNING.
 */
using SynoTo.Data.Dapper;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class MyProductCustomFieldSettingRepository : DapperRepository<MyProductCustomFieldSetting>
    {
        public MyProductCustomFieldSettingRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MyProductCustomFieldSettingRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        #region SQL

        public override string selectSql
        {
            get
            {
                return "SELECT	* FROM mag_my_product_custom_field_setting {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                // Only the {where} token appears here, because ordering does not change a count.
                return "SELECT count(id) FROM mag_my_product_custom_field_setting {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // id is not in the column list, so the database assigns it, and RETURNING hands
                // the stored row back with that new id.
                return @"INSERT INTO mag_my_product_custom_field_setting(param_name,param_column,param_type,active,title,list_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ( :param_name,:param_column,:param_type,:active,:title,:list_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted)
                        RETURNING id,param_name,param_column,param_type,active,title,list_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // last_update is set on the server by now(), whatever value is bound. create_date,
                // create_user and company_id are never changed by this statement.
                return @"UPDATE mag_my_product_custom_field_setting 
                            SET param_name=:param_name,
                                param_column=:param_column,
                                param_type=:param_type,
                                active=:active,
                                title=:title,
                                list_id=:list_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,param_name,param_column,param_type,active,title,list_id,create_date,create_user,last_update,last_user,company_id,is_deleted,description,is_mandatory,visible_during_create_product;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mag_my_product_custom_field_setting WHERE id=:id;";
            }
        }
        #endregion

        #region Methods

        public List<MyProductCustomFieldSetting> GetMyProductCustomFieldSettings(int companyID)
        {
            // companyID is an int, so the interpolation can only insert digits. Sorting by id
            // gives a stable order across calls.
            var sql = $"SELECT * FROM mag_my_product_custom_field_setting WHERE company_id = {companyID} ORDER BY id ASC;";
            return QueryContext<MyProductCustomFieldSetting>(sql).ToList();
        }

        public MyProductCustomFieldSetting UpsertMyProductCustomFieldSetting(MyProductCustomFieldSetting data, int personID, int companyID)
        {
            var sql = string.Empty;
            // An id of 0 marks a record that has not been stored yet.
            if (data.id == 0)
            {
                // New settings always start inactive and not deleted, with list_id 0. data.active,
                // data.list_id and data.is_deleted are ignored, and personID is recorded as both
                // creator and last user.
                sql = $@"INSERT INTO mag_my_product_custom_field_setting(param_name,active,param_column,title,list_id,param_type,create_date,create_user,last_update,last_user,company_id, is_deleted)
						VALUES ( '{EscapeLiteral(data.param_name)}', false, '{EscapeLiteral(data.param_column)}', '{EscapeLiteral(data.title)}', 0, {data.param_type}, now(), {personID}, now(), {personID}, {companyID}, false)
                        RETURNING *;";
            }
            else
            {
                // After creation, only the title, list, active and deleted flags and the audit
                // columns change; the name, column and type stay fixed. The company_id filter
                // means an id owned by another company matches no row.
                sql = $@"UPDATE mag_my_product_custom_field_setting 
                            SET
                            title='{EscapeLiteral(data.title)}',
                            list_id={data.list_id},
                            active={data.active},
                            last_user={personID},
                            last_update=now(),
                            is_deleted={data.is_deleted}
                         WHERE id={data.id} AND company_id={companyID}
                            RETURNING *;";
            }
            // FirstOrDefault yields null when the UPDATE matched no row.
            return QueryContext<MyProductCustomFieldSetting>(sql).FirstOrDefault();
        }

        private static string EscapeLiteral(object value)
        {
            // Single quotes are doubled, so it's becomes it''s inside a quoted literal. A null
            // value stays null, and interpolating it produces ''.
            return value?.ToString().Replace("'", "''");
        }

        #endregion
    }
}
