/*
 * Maps rows of mywallet_product_custom_field_setting for the Dapper base repository through SQL
 * text templates, and adds a company-scoped list and an upsert built as formatted SQL. The upsert
 * decides between insert and update by whether the id is 0. Both branches end in RETURNING *, so
 * the stored row comes back through the same query. Quoted text values pass through EscapeSqlText
 * before they are placed between single quotes.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
	public class MyWalletProductCustomFieldSettingRepository : DapperRepository<MyWalletProductCustomFieldSetting>
	{
		public MyWalletProductCustomFieldSettingRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
		public MyWalletProductCustomFieldSettingRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

		/// <summary>
		/// Query template that keeps the {where} and {orderby} tokens in place of those clauses.
		/// </summary>
		public override string selectSql
		{
			get
			{
				return @"SELECT	* FROM mywallet_product_custom_field_setting {where} {orderby};";
			}
		}
		public override string countSql
		{
			get
			{
				return @"SELECT count(id) FROM mywallet_product_custom_field_setting {where};";
			}
		}
		/// <summary>
		/// Uses colon-prefixed named parameters, in PostgreSQL style. RETURNING lists every column,
		/// so the caller gets the row with its generated id.
		/// </summary>
		public override string insertSql
		{
			get
			{
				return @"INSERT INTO mywallet_product_custom_field_setting(param_name,param_column,param_type,active,title,list_id,create_date,create_user,last_update,last_user,company_id,is_deleted,description,is_mandatory,visible_during_create_product)
						VALUES ( :param_name,:param_column,:param_type,:active,:title,:list_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:description,:is_mandatory,:visible_during_create_product)
                        RETURNING id,param_name,param_column,param_type,active,title,list_id,create_date,create_user,last_update,last_user,company_id,is_deleted,description,is_mandatory,visible_during_create_product;";
			}
		}
		/// <summary>
		/// create_date, create_user and company_id are absent from SET, so they keep their inserted
		/// values. last_update comes from the database clock through now(), not from the object.
		/// </summary>
		public override string updateSql
		{
			get
			{
				return @"UPDATE mywallet_product_custom_field_setting 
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
				return @"DELETE FROM mywallet_product_custom_field_setting WHERE id=:id;";
			}
		}

		/// <summary>
		/// Returns all of the company's settings, including inactive and soft-deleted ones, ordered
		/// by id. The result is an empty list when the company has none.
		/// </summary>
		public List<MyWalletProductCustomFieldSetting> GetMyProductCustomFieldSettings(int companyID)
		{
			string sql = string.Format(@"SELECT * FROM mywallet_product_custom_field_setting WHERE company_id = {0} ORDER BY id ASC;", companyID);
			return QueryContext<MyWalletProductCustomFieldSetting>(sql).ToList();
		}

		public MyWalletProductCustomFieldSetting UpsertMyProductCustomFieldSetting(MyWalletProductCustomFieldSetting data, int personID, int companyID)
		{
			string sql = string.Empty;

			// An id of 0 marks a setting that has not been stored yet.
			if (data.id == 0)
			{
				// Only the names, column, title, type and description come from data. The row is
				// always created inactive, with list_id 0, not mandatory, not deleted and not
				// visible during create. personID fills both create_user and last_user.
				sql = string.Format(@"INSERT INTO mywallet_product_custom_field_setting(param_name,active,param_column,title,list_id,param_type,create_date,create_user,last_update,last_user,company_id, is_deleted,description,is_mandatory, visible_during_create_product)
						VALUES ( '{0}', false, '{1}', '{2}', 0, {3}, now(), {4}, now(), {5}, {6}, false, '{7}', false, false)
                        RETURNING *;",
																		  EscapeSqlText(data.param_name),
																		  EscapeSqlText(data.param_column),
																		  EscapeSqlText(data.title),
																		  data.param_type,
																		  personID,
																		  personID,
																		  companyID,
																		  EscapeSqlText(data.description));

			}
			else
			{
				// Placeholders are out of order: {5} is the id and {9} is the company. Booleans
				// format as True or False, which PostgreSQL reads as boolean literals. param_name,
				// param_column and param_type are never changed here. The company check means an
				// id from another company updates nothing.
				sql = string.Format(@"UPDATE mywallet_product_custom_field_setting 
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
                            RETURNING *;",
																			   EscapeSqlText(data.title),
																			   data.list_id,
																			   data.active,
																			   personID,
																			   data.is_deleted,
																			   data.id,
																			   EscapeSqlText(data.description),
																			   data.is_mandatory,
																			   data.visible_during_create_product,
																			   companyID);

			}

			// Returns null when the update matched no row.
			return QueryContext<MyWalletProductCustomFieldSetting>(sql).FirstOrDefault();
		}

		/// <summary>
		/// Doubles each single quote so the value stays inside its quoted literal, for example
		/// O'Neil becomes O''Neil. A null value stays null, and string.Format writes null as empty
		/// text, giving ''.
		/// </summary>
		private static string EscapeSqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

	}
}
