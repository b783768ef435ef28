/*
 * Links products to categories through mywallet_product_multiple_category, with templates for the
 * Dapper base repository and hand-built queries for upsert and lookup. Each instance builds its
 * own MyWalletProductCategoryRepository on the same connection string or context. That inner
 * repository turns each link's category into a breadcrumb label. Upsert inserts when the id is 0
 * and updates otherwise, returning the stored row. Both lookups skip the query and return an empty
 * list when either the company id or the product id is 0.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
	public class MyWalletProductMultipleCategoryRepository : DapperRepository<MyWalletProductMultipleCategory>
	{
		/// <summary>
		/// The inner category repository shares this connection setup and is keyed on id.
		/// </summary>
		public MyWalletProductMultipleCategoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { productCategoryRepo = new MyWalletProductCategoryRepository(connstr, providerName, "id"); }
		public MyWalletProductMultipleCategoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { productCategoryRepo = new MyWalletProductCategoryRepository(ctx, "id"); }

		/// <summary>
		/// Used only by GetExistingProductCategory to build breadcrumbs.
		/// </summary>
		private MyWalletProductCategoryRepository productCategoryRepo { get; set; }

		public override string selectSql
		{
			get
			{
				return @"SELECT	id,product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mywallet_product_multiple_category {where} {orderby};";
			}
		}
		public override string countSql
		{
			get
			{
				return @"SELECT count(id) FROM mywallet_product_multiple_category {where};";
			}
		}
		/// <summary>
		/// create_date and last_update come from now(), so those properties on the object are
		/// ignored on insert.
		/// </summary>
		public override string insertSql
		{
			get
			{
				return @"INSERT INTO mywallet_product_multiple_category(product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:product_id,:product_category_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
			}
		}
		/// <summary>
		/// company_id and the creator columns are left as stored.
		/// </summary>
		public override string updateSql
		{
			get
			{
				return @"UPDATE mywallet_product_multiple_category 
                            SET product_id=:product_id,
                                product_category_id=:product_category_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
			}
		}
		public override string deleteSql
		{
			get
			{
				return @"DELETE FROM mywallet_product_multiple_category WHERE id=:id;";
			}
		}

		public MyWalletProductMultipleCategory UpsertProductMultipleCategory(MyWalletProductMultipleCategory data, int personID, int companyID)
		{
			string sql = string.Empty;

			if (data.id == 0)
			{
				// Every value is written as a quoted literal, and PostgreSQL casts it to the
				// column type. is_deleted formats as 'True' or 'False'. personID fills both
				// create_user and last_user.
				sql = string.Format(@"INSERT INTO mywallet_product_multiple_category(product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;",
																		  data.product_id,
																		  data.product_category_id,
																		  personID,
																		  personID,
																		  companyID,
																		  data.is_deleted);

			}
			else
			{
				// Matches on id alone. The row's company_id and create_user stay unchanged.
				sql = string.Format(@"UPDATE mywallet_product_multiple_category 
                            SET product_id='{0}',
                                product_category_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;",
																		  data.product_id,
																		  data.product_category_id,
																		  personID,
																		  data.is_deleted,
																		  data.id);

			}

			// Returns null if no row was inserted or matched.
			return QueryContext<MyWalletProductMultipleCategory>(sql).FirstOrDefault();
		}

		public List<MyWalletProductMultipleCategory> GetExistingProductCategory(int company_id, int product_id)
		{
			List<MyWalletProductMultipleCategory> list = new List<MyWalletProductMultipleCategory>();

			string sql = String.Empty;

			// A zero company or product id returns the empty list without querying.
			if (company_id != 0 && product_id != 0)
			{
				// The inner join drops links whose category row is missing, and soft-deleted links
				// are excluded. label first holds the category description.
				sql = string.Format(@"SELECT es.id, es.product_category_id AS product_category_id, e.description AS label FROM mywallet_product_multiple_category es INNER JOIN mywallet_product_category e ON e.id = es.product_category_id WHERE es.company_id = {0} AND es.product_id = {1} AND es.is_deleted = false;",
																						   company_id, product_id);

				list = QueryContext<MyWalletProductMultipleCategory>(sql).ToList();

				// Replaces each description with the breadcrumb, costing one extra lookup per
				// link.
				foreach (var item in list)
				{
					item.label = productCategoryRepo.GetProductCategoryBreadcrumb(item.product_category_id);
				}
			}
			return list;
		}

		/// <summary>
		/// Returns plain descriptions without breadcrumbs. Because of the IN subquery, a category
		/// linked twice to the product appears only once.
		/// </summary>
		public List<string> GetExistingProductCategoryTitle(int company_id, int product_id)
		{
			List<string> list = new List<string>();

			string sql = String.Empty;

			if (company_id != 0 && product_id != 0)
			{
				sql = String.Format(@"SELECT description FROM mywallet_product_category WHERE id in (SELECT product_category_id FROM mywallet_product_multiple_category WHERE company_id = {0} AND product_id = {1} AND is_deleted = false)",
																						   company_id, product_id);

				// The single description column maps directly to string.
				list = QueryContext<string>(sql).ToList();
			}
			return list;
		}
	}
}
