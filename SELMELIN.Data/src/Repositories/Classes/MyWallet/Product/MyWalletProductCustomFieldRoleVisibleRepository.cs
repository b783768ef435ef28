/*
 * Tracks which company roles may see each product custom field, one row per field id and role_id
 * pair. A CompanyRoleRepository built on the same connection settings supplies the company's
 * roles. The methods keep this table in step with those roles: they replace a field's visibility
 * set with all roles, add a new role to fields that every role could already see, and drop rows
 * when a role is deleted. They also filter a list of settings down to those visible to a person's
 * role.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.MyWallet.Product;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
	public class MyWalletProductCustomFieldRoleVisibleRepository : DapperRepository<MyWalletProductCustomFieldRoleVisible>
	{
		public MyWalletProductCustomFieldRoleVisibleRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { roleRepo = new CompanyRoleRepository(connstr, providerName, "role_id"); }
		public MyWalletProductCustomFieldRoleVisibleRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { roleRepo = new CompanyRoleRepository(ctx, "role_id"); }

		/// <summary>
		/// Created in both constructors; the context overload shares ctx with this repository.
		/// </summary>
		public CompanyRoleRepository roleRepo;

		public override string selectSql
		{
			get
			{
				return @"SELECT	id,role_id,create_date,create_user,last_update,last_user,company_id
                        FROM mywallet_product_custom_field_role_visible {where} {orderby};";
			}
		}
		public override string countSql
		{
			get
			{
				return @"SELECT count(id) FROM mywallet_product_custom_field_role_visible {where};";
			}
		}
		public override string insertSql
		{
			get
			{
				return @"INSERT INTO mywallet_product_custom_field_role_visible(id,role_id,create_date,create_user,last_update,last_user,company_id)
						VALUES ( :id, :role_id, now(), :create_user, now(), :last_user, :company_id)
                        RETURNING id,role_id,create_date,create_user,last_update,last_user,company_id;";
			}
		}
		public override string updateSql
		{
			get
			{
				// id and role_id are set to the values in the WHERE clause, so only last_update
				// and last_user actually change.
				return @"UPDATE mywallet_product_custom_field_role_visible 
                            SET id=:id,
                            role_id=:role_id,
                            last_update=:last_update,
                            last_user=:last_user
                         WHERE id=:id AND role_id=:role_id
                            RETURNING id,role_id,create_date,create_user,last_update,last_user,company_id;";
			}
		}
		public override string deleteSql
		{
			get
			{
				// Deletes by the id and role_id pair, since id alone matches every role row for
				// that field.
				return @"DELETE FROM mywallet_product_custom_field_role_visible WHERE id=:id AND role_id=:role_id;";
			}
		}

		/// <summary>
		/// If the field has one row for each company role, it returns {-1} instead of listing them.
		/// For example, with 3 roles and 3 rows the result is {-1}, while with 3 roles and 2 rows
		/// it is those 2 role_ids. A company with no roles and no rows also yields {-1}.
		/// </summary>
		public List<int> GetRoleIDsParamRolesVisibility(int id, int companyID)
		{
			var sqlFilters = "id=" + id + " and company_id=" + companyID + "";
			List<MyWalletProductCustomFieldRoleVisible> roles = GetData(sqlFilters, null).ToList();

			var rolesCount = roleRepo.GetTotalCount("company_id=" + companyID, null);

			if (roles.Count == rolesCount)
				return new List<int>() { -1 };


			return roles.Select(x => x.role_id).ToList();
		}


		/// <summary>
		/// Makes the field visible to exactly the company's current roles and returns only the rows
		/// it inserted. For example, with roles {1,2,3} and existing rows {2,4}, it inserts 1 and
		/// 3, keeps 2 and deletes 4.
		/// </summary>
		public List<MyWalletProductCustomFieldRoleVisible> InsertAllParamRoles(int id, int personID, int companyID)
		{
			var roles = roleRepo.GetCompanyRolesByCompanyID(companyID);
			var sqlFilters = "id=" + id + " and company_id=" + companyID + "";
			var paramRoleVisibilities = GetData(sqlFilters, null).ToList();
			List<MyWalletProductCustomFieldRoleVisible> Returnresults = new List<MyWalletProductCustomFieldRoleVisible>();

			foreach (var role in roles)
			{
				if (!paramRoleVisibilities.Any(x => x.role_id == role.role_id))
				{
					Returnresults.Add(Insert(new MyWalletProductCustomFieldRoleVisible
					{
						company_id = companyID,
						id = id,
						role_id = role.role_id,
						create_user = personID,
						last_user = personID,
					}));
				}
				else
				{
					if (paramRoleVisibilities.Count > 0)
					{
						// Removing matched rows from the working list leaves only rows whose role
						// is no longer in the company, and the loop below deletes those.
						paramRoleVisibilities.RemoveAll(x => x.role_id == role.role_id);
					}
				}
			}

			foreach (var remains in paramRoleVisibilities)
			{
				Delete(remains);
			}

			return Returnresults;
		}

		public List<MyWalletProductCustomFieldSetting> DecideWhatParamsToShowBasedOnPersonRole(List<MyWalletProductCustomFieldSetting> ActiveSettings, int personID, int companyID)
		{
			CompanyRole personRole = roleRepo.GetCompanyRoleByPersonID(personID, companyID);
			var list = GetData("company_id=" + companyID, null).ToList();

			// The loop walks a separate list built from Clone results, so RemoveAll on
			// ActiveSettings inside it does not change the collection being enumerated. The
			// passed-in list itself is modified and returned.
			foreach (var item in ActiveSettings.Select(item => item.Clone(item)).ToList())
			{
				if (!list.Any(x => x.id == item.id && x.role_id == personRole.role_id))
				{
					ActiveSettings.RemoveAll(x => x.id == item.id);
				}
			}

			return ActiveSettings;
		}

		public void InsertParamRoleAfterCreateNewRole(int roleID, int personID, int companyID)
		{
			var rolesCount = roleRepo.GetTotalCount("company_id=" + companyID, null);
			// PostgreSQL's DISTINCT ON (id) gives one row per field. Fields with no visibility
			// rows are not returned, so they never receive the new role.
			var roles = QueryContext<MyWalletProductCustomFieldRoleVisible>(string.Format(@"SELECT DISTINCT ON (id)
                                                                                                             * 
                                                                                                            FROM mywallet_product_custom_field_role_visible WHERE company_id = {0};",
																										  companyID)).ToList();

			foreach (var param in roles)
			{
				var count = GetTotalCount("id=" + param.id + " and company_id=" + companyID, null);
				// A field is extended only when it is one row short of the role count, meaning
				// every other role could already see it. For example, with 4 roles a field with 3
				// rows gains roleID, while a field with 2 rows is left alone.
				if (rolesCount == count + 1)
				{
					Insert(new MyWalletProductCustomFieldRoleVisible
					{
						company_id = companyID,
						id = param.id,
						role_id = roleID,
						create_user = personID,
						last_user = personID,
					});
				}
			}
		}


		/// <summary>
		/// Removes the deleted role from every field one row at a time through deleteSql.
		/// </summary>
		public void DeleteParamAfterDeleteRole(int roleID, int companyID)
		{
			var list = GetData("role_id=" + roleID + " and company_id=" + companyID, null).ToList();

			foreach (var remains in list)
			{
				Delete(remains);
			}
		}
	}
}
