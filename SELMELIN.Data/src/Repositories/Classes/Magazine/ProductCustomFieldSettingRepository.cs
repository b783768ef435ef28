/*
 * Reads and writes company-specific custom field settings in mag_product_custom_field_setting. The
 * overridden properties supply SQL templates, with {where} and {orderby} markers and
 * colon-prefixed parameters, to the DapperRepository base. The two public methods build complete
 * SQL text themselves and run it through QueryContext. GetMyProductCustomFieldSettings lists one
 * company's settings. UpsertMyProductCustomFieldSetting inserts or updates a setting, depending on
 * whether data.id is 0, and returns the row that the database sends back.
 */
using BTInfra.Data;
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    /// <summary>
    /// Company-specific settings for custom product fields. The id of each setting is the id that
    /// the role-visibility rows refer to.
    /// </summary>
    public class ProductCustomFieldSettingRepository : DapperRepository<ProductCustomFieldSetting>
    {
        /// <summary>
        /// Both constructors only pass their arguments on to DapperRepository. The class keeps no
        /// state of its own.
        /// </summary>
        public ProductCustomFieldSettingRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ProductCustomFieldSettingRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Unlike insertSql and updateSql, which name their columns, this selects every
                // column of the table.
                return @"SELECT	* FROM mag_product_custom_field_setting {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mag_product_custom_field_setting {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // This template takes create_date and last_update from parameters. The insert in
                // UpsertMyProductCustomFieldSetting uses now() for both instead.
                return @"INSERT INTO mag_product_custom_field_setting(param_name,param_column,param_type,active,title,list_id,create_date,create_user,last_update,last_user,company_id,is_deleted,description,is_mandatory,visible_during_create_product)
						VALUES ( :param_name,:param_column,:param_type,:active,:title,:list_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:description,:is_mandatory,:visible_during_create_product)
                        RETURNING id,param_name,param_column,param_type,active,title,list_id,create_date,create_user,last_update,last_user,company_id,is_deleted,description,is_mandatory,visible_during_create_product;";
            }
        }

        public override string updateSql
        {
            get
            {
                // This template can change param_name, param_column and param_type, which the
                // upsert update never touches. It matches on id alone, with no company_id
                // condition.
                return @"UPDATE mag_product_custom_field_setting 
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
                    // The row is matched by id alone, with no company_id condition, unlike the
                    // update in UpsertMyProductCustomFieldSetting.
                    return @"DELETE FROM mag_product_custom_field_setting WHERE id=:id;";
            }
        }

        public List<ProductCustomFieldSetting> GetMyProductCustomFieldSettings(int companyID)
        {
            // companyID is an int, so the formatted SQL gets only its digits. Ordering by
            // ascending id gives a stable order between calls.
            var sql = string.Format("SELECT * FROM mag_product_custom_field_setting WHERE company_id = {0} ORDER BY id ASC;", companyID);
            return QueryContext<ProductCustomFieldSetting>(sql).ToList();
        }

        /// <summary>
        /// A new field always starts inactive, not mandatory, hidden during product creation and
        /// with list_id 0, whatever data carries. An update never changes param_name, param_column
        /// or param_type.
        /// </summary>
        public ProductCustomFieldSetting UpsertMyProductCustomFieldSetting(ProductCustomFieldSetting data, int personID, int companyID)
        {
            var sql = string.Empty;

            // An id of 0 means the setting is not stored yet, so it is inserted. Any other id
            // updates a row only if that row also has company_id equal to companyID. The bool
            // values are formatted as True or False, which PostgreSQL reads as boolean literals.
            if (data.id == 0)
            {
                // Text values are placed in the SQL with single quotes doubled, which keeps an
                // apostrophe in a title from ending the string literal.
                sql = string.Format(@"INSERT INTO mag_product_custom_field_setting(param_name,active,param_column,title,list_id,param_type,create_date,create_user,last_update,last_user,company_id, is_deleted,description,is_mandatory, visible_during_create_product)
						VALUES ( '{0}', false, '{1}', '{2}', 0, {3}, now(), {4}, now(), {5}, {6}, false, '{7}', false, false)
                        RETURNING *;", EscapeSqlLiteral(data.param_name), EscapeSqlLiteral(data.param_column), EscapeSqlLiteral(data.title), data.param_type, personID, personID, companyID, EscapeSqlLiteral(data.description));

            }
            else
            {
                // The placeholders are not in argument order: {5} is the id, and {6} to {8} come
                // after it.
                sql = string.Format(@"UPDATE mag_product_custom_field_setting 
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
                            RETURNING *;", EscapeSqlLiteral(data.title), data.list_id, data.active, personID, data.is_deleted, data.id, EscapeSqlLiteral(data.description), data.is_mandatory, data.visible_during_create_product, companyID);
            }

            // Both statements end with RETURNING *, so the result is the stored row, with the
            // generated id for an insert. If the update matches no row, for example an id that
            // belongs to another company, FirstOrDefault gives null.
            return QueryContext<ProductCustomFieldSetting>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Doubles each single quote, so O'Neil becomes O''Neil. A null value stays null and is
        /// written out as empty text inside the quotes.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Only the single quote is changed; every other character passes through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
