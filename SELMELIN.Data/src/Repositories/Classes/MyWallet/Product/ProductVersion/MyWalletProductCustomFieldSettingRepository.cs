/*
 * Stores and reads per-company custom product field definitions in a single PostgreSQL table. The
 * five overridden SQL properties give the generic DapperRepository base its statement templates,
 * which use colon-prefixed named parameters and leave {where} and {orderby} placeholders in the
 * select and count text. The two public helper methods do not use those templates. They build
 * complete statements with string.Format and run them through QueryContext. The upsert method
 * decides between insert and update from the object's id and returns the row the database reports
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
	/// <summary>
	/// Repository for per-company custom product field definitions.
	/// </summary>
	public class MyWalletProductCustomFieldSettingRepository : DapperRepository<MyWalletProductCustomFieldSetting>
    {
        /// <summary>
        /// Both constructors only pass their arguments to the base class: either a connection
        /// string and provider name, or an existing DapperContext, plus the name of the key column.
        /// </summary>
        public MyWalletProductCustomFieldSettingRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public MyWalletProductCustomFieldSettingRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // Selects every column, so the mapped object has to match the table's full set of
                // columns.
                return @"SELECT	* FROM mywallet_version_history_product_custom_field_setting {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                // Counting id rather than * gives the same result as long as id is never null. It
                // respects the same {where} placeholder as the select.
                return "SELECT count(id) FROM mywallet_version_history_product_custom_field_setting {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Unlike the upsert insert, create_date and create_user come from the object's own
                // properties instead of now() and a person id. RETURNING hands back the stored row
                // with its generated id.
                return @"INSERT INTO mywallet_version_history_product_custom_field_setting(param_name,param_column,param_type,active,title,list_id,create_date,create_user,last_update,last_user,company_id,is_deleted,description,is_mandatory,visible_during_create_product)
						VALUES ( :param_name,:param_column,:param_type,:active,:title,:list_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:description,:is_mandatory,:visible_during_create_product)
                        RETURNING id,param_name,param_column,param_type,active,title,list_id,create_date,create_user,last_update,last_user,company_id,is_deleted,description,is_mandatory,visible_during_create_product;";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are not in SET, so an update keeps them.
                // last_update is always set to now(), whatever the object holds. The row is
                // matched on id alone, with no company check.
                return @"UPDATE mywallet_version_history_product_custom_field_setting 
                            SET param_name=:param_name,
                                param_column=:param_column,
                                param_type=:param_type,
                                active=:active,
                                title=:title,
                                list_id=:list_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted,
                                description=:description,
                                is_mandatory=:is_mandatory,
                                visible_during_create_product=:visible_during_create_product
                         WHERE id=:id
                            RETURNING id,param_name,param_column,param_type,active,title,list_id,create_date,create_user,last_update,last_user,company_id,is_deleted,description,is_mandatory,visible_during_create_product;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // This removes the row for good. An update only flips is_deleted.
                return @"DELETE FROM mywallet_version_history_product_custom_field_setting WHERE id=:id;";
            }
        }

        public List<MyWalletProductCustomFieldSetting> GetMyProductCustomFieldSettings(int companyID)
        {
            // companyID is an int, so formatting it in can only add digits and a minus sign to the
            // statement. Sorting by id keeps the list order the same from call to call.
            var sqlQuery = string.Format(@"SELECT * FROM mywallet_version_history_product_custom_field_setting WHERE company_id = {0} ORDER BY id ASC;", companyID);
            // When the company has no fields, the result is an empty list rather than null.
            return QueryContext<MyWalletProductCustomFieldSetting>(sqlQuery).ToList();
        }

        /// <summary>
        /// An id of 0 inserts a new field that starts out inactive, not mandatory, not deleted,
        /// hidden during product creation and with list_id 0. Any other id updates it.
        /// </summary>
        public MyWalletProductCustomFieldSetting UpsertMyProductCustomFieldSetting(MyWalletProductCustomFieldSetting data, int personID, int companyID)
        {
            string sqlQuery = string.Empty;
            // The id check alone picks the branch, so a new object must still carry the default id
            // of 0. For example, an object with id 0 and company 7 is inserted for company 7,
            // while an object with id 12 updates row 12 only if it belongs to company 7.
            if (data.id == 0)
            {
                // Text values go through EscapeSqlText because they are placed inside single
                // quotes. Numeric values are formatted in without quotes.
                sqlQuery = string.Format(@"INSERT INTO mywallet_version_history_product_custom_field_setting(param_name,active,param_column,title,list_id,param_type,create_date,create_user,last_update,last_user,company_id, is_deleted,description,is_mandatory, visible_during_create_product)
						VALUES ( '{0}', false, '{1}', '{2}', 0, {3}, now(), {4}, now(), {5}, {6}, false, '{7}', false, false)
                        RETURNING *;", EscapeSqlText(data.param_name), EscapeSqlText(data.param_column), EscapeSqlText(data.title), data.param_type, personID, personID, companyID, EscapeSqlText(data.description));
            }
            else
            {
                // The update never changes param_name, param_column, param_type or company_id.
                // Those are fixed once the field is created.
                sqlQuery = string.Format(@"UPDATE mywallet_version_history_product_custom_field_setting 
                            SET
                            title='{0}',
                            list_id={1},
                            active={2},
                            last_user={3},
                            last_update=now(),
                            is_deleted={4},
                            description='{6}',
                            is_mandatory={7},
                            visible_during_create_product={8}
                         WHERE id={5} AND company_id={9}
                            RETURNING *;", EscapeSqlText(data.title), data.list_id, data.active, personID, data.is_deleted, data.id, EscapeSqlText(data.description), data.is_mandatory, data.visible_during_create_product, companyID);
            }

            // On update, the WHERE also requires a matching company_id. An id from another company
            // therefore matches no row, RETURNING yields nothing, and FirstOrDefault returns null.
            // In the other cases, RETURNING * maps every column of the written row.
            return QueryContext<MyWalletProductCustomFieldSetting>(sqlQuery).FirstOrDefault();
        }

        /// <summary>
        /// Doubles each single quote so the text stays a single SQL string literal, for example
        /// O'Neil becomes O''Neil. Null is passed through as null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
