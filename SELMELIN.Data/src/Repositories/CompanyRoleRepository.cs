/*
 * Reads and writes company roles and the tables linked to them: related-role links, person
 * assignments and per-module permission values. Standard CRUD for company_role goes through the
 * Dapper base class, using the SQL in the overridden properties with colon-prefixed named
 * parameters. Every other method builds its SQL with string.Format or interpolation and runs it
 * through QueryContext or ExecuteQuery. Text values placed in those statements pass through
 * EscapeSqlLiteral, and comma-separated id lists pass through ToIdList. GetDataDeep adds
 * related-role codes to the base results, and SaveCompanyRolePermissionDetails replaces a role's
 * permission rows inside one transaction.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.PersonCompanyRole;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BTInfra.Data;
using log4net;

namespace SELMELIN.Data.Repositories
{
	public class CompanyRoleRepository : DapperRepository<CompanyRole>
    {
		public CompanyRoleRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
		{
		}

		public CompanyRoleRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
		{
		}

		/// <summary>
		/// {where} and {orderby} stay in the text as placeholders for the filter and ordering given
		/// to GetData, so they must remain when columns are edited; the select, insert and update
		/// statements all carry show_in_my_team, is_default_member_role and power.
		/// </summary>
		public override string selectSql
		{
			get
			{
				return @"SELECT role_id,
								company_id,
								code,
								description,
								active,
								comments,
								create_user,
								create_date,
								create_time,
								last_user,
								last_update,
                                last_time,
                                show_in_my_team,
                                is_default_member_role,
                                power
						FROM company_role {where} {orderby}";
			}
		}

		public override string countSql
		{
			get
			{
				return "SELECT count(role_id) FROM company_role {where}";
			}
		}

		public override string insertSql
		{
			get
			{
				// role_id is left out of the column list so the database assigns it, and RETURNING
				// sends the full row back, including the new role_id.
				return @"   INSERT INTO company_role(  company_id,code,description,active,comments,create_user,create_date,create_time,last_user,last_update,last_time,show_in_my_team,power,is_default_member_role)
							VALUES ( :company_id, :code, :description, :active, :comments, :create_user, :create_date, :create_time, :last_user, :last_update, :last_time, :show_in_my_team, :power, :is_default_member_role)
                            RETURNING role_id,company_id,code,description,active,comments,create_user,create_date,create_time,last_user,last_update,last_time,show_in_my_team,power,is_default_member_role";
			}
		}

		public override string updateSql
		{
			get
			{
				// Every column is overwritten from the object, including create_user and
				// create_date, so the object must carry its original creation values or they are
				// replaced; role_id is both matched and set to itself.
				return @"UPDATE company_role
							SET	role_id= :role_id,
								company_id= :company_id,
								code= :code,
								description= :description,
								active= :active,
								comments= :comments,
								create_user= :create_user,
								create_date= :create_date,
								create_time= :create_time,
								last_user= :last_user,
								last_update= :last_update,
                                last_time= :last_time,
                                show_in_my_team= :show_in_my_team,
                                power= :power,
                                is_default_member_role=:is_default_member_role
							WHERE role_id=:role_id
                            RETURNING role_id,company_id,code,description,active,comments,create_user,create_date,create_time,last_user,last_update,last_time,show_in_my_team,power,is_default_member_role";
			}
		}

		public override string deleteSql
		{
			get
			{
				return @"
                    DELETE FROM company_role WHERE role_id = :role_id
                ";
			}
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
		/// becomes O''Neil; null stays null, which string.Format renders as empty text, giving ''.
		/// </summary>
		private static string EscapeSqlLiteral(object value)
		{
			return value == null ? null : value.ToString().Replace("'", "''");
		}

		/// <summary>
		/// Turns text like " 3, 17 " into "3,17" by parsing each comma-separated piece as a long in
		/// the invariant culture; any piece that is not an integer, including an empty string or a
		/// trailing comma, makes long.Parse throw FormatException before any query runs.
		/// </summary>
		private static string ToIdList(string ids)
		{
			return string.Join(",", ids.Split(',').Select(id => long.Parse(id.Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
		}

		/// <summary>
		/// Runs the base GetData, then issues one related-role query per returned role and fills
		/// relatedRoles with those related_role_code values, so a page of 20 roles costs 21
		/// queries.
		/// </summary>
		public List<CompanyRole> GetDataDeep(string whereClause = null, PagingParams<string> pagingParams = null)
		{
			List<CompanyRole> roles = GetData(whereClause, pagingParams).ToList();
			if (roles == null)
				return roles;
			
			foreach(CompanyRole cr in roles)
			{
				List<string> relatedRoleCodes = GetCompanyRoleRelatedRoleByRoleID(cr.role_id).Select(c => c.related_role_code).ToList();
				cr.relatedRoles = relatedRoleCodes;
			}

			return roles;
		}

		public List<CompanyRole> GetCompanyRolesByCompanyID(int companyID)
		{
			// companyID is an int, so concatenating it gives a filter such as company_id =42.
			string whereClause = "company_id =" + companyID;
			return GetDataDeep(whereClause);
		}

		public List<CompanyRole> GetAtLeastEnableCompanyRolesByRole(string pcode, int companyID)
		{
			// Joins each role to its permission rows for the given pcode and keeps those whose
			// permission_value_pcode is at least the quoted literal '2000'; extra permission
			// columns map onto CompanyRole only where Dapper finds matching properties.
			string gmdsql =  string.Format(@"SELECT cr.*,
                                            crmp.permission_id,
                                            crmp.pcode,
                                            crmp.permission_value_pcode
                                           FROM company_role cr
                                           JOIN company_role_module_permissions crmp on cr.role_id = crmp.role_id
                                           WHERE crmp.pcode = '{0}' AND crmp.company_id = {1} AND crmp.permission_value_pcode >= '2000';", EscapeSqlLiteral(pcode), companyID);

			return QueryContext<CompanyRole>(gmdsql).ToList();
		}

		public List<PersonCompanyRole> GetPersonCompanyRole(int companyID, int roleID)
		{
			String Query = String.Format(@"SELECT * FROM person_company_role WHERE company_id = {0} AND role_id = {1};", companyID, roleID);
			return QueryContext<PersonCompanyRole>(Query).ToList();
		}

		public List<PersonCompanyRole> GetPersonCompanyRoleByRoleIDs(int companyID, string roleIDs)
		{
			// roleIDs is normalised by ToIdList, e.g. "4, 9" yields role_id in (4,9).
			String Query = String.Format(@"SELECT * FROM person_company_role WHERE company_id = {0} AND role_id in ({1});", companyID, ToIdList(roleIDs));
			return QueryContext<PersonCompanyRole>(Query).ToList();
		}

		public List<CompanyRoleRelatedRole> GetCompanyRoleRelatedRoleByRoleID(int roleID)
		{
			String Query = String.Format(@"SELECT * FROM company_role_related_role WHERE role_id = {0};", roleID);
			return QueryContext<CompanyRoleRelatedRole>(Query).ToList();
		}
		
		public CompanyRoleRelatedRole InsertCompanyRoleRelatedRole(CompanyRoleRelatedRole relatedRole)
		{
			// Dates are written in the round-trip "o" format, so the database receives ISO 8601
			// text, and RETURNING gives back the stored row with its new relationship_id.
			String Query = String.Format(@"INSERT INTO company_role_related_role(role_id,company_id,related_role_code,create_user,create_date,last_user,last_update)
							VALUES ( {0}, {1}, '{2}', {3}, '{4}', {5}, '{6}')
                            RETURNING relationship_id,role_id,company_id,related_role_code,create_user,create_date,last_user,last_update;",
			relatedRole.role_id, relatedRole.company_id, EscapeSqlLiteral(relatedRole.related_role_code), relatedRole.create_user, relatedRole.create_date.ToString("o"), relatedRole.last_user, relatedRole.last_update.ToString("o"));
			return QueryContext<CompanyRoleRelatedRole>(Query).FirstOrDefault();

		}

		public bool DeleteRoleRelatedRole(int roleID, string relatedRoleCode, int companyID)
		{
			// Returns true whenever the delete does not throw, including when no row matched.
			String Query = String.Format(@"DELETE FROM company_role_related_role WHERE role_id = {0} AND company_id = {1} AND related_role_code = '{2}';", roleID, companyID, EscapeSqlLiteral(relatedRoleCode));
			QueryContext(Query);
			return true;
		}

		public CompanyRole GetCompanyRoleByPersonID(int personID, int companyID)
		{
			// DISTINCT ON collapses duplicate rows per role, but a person holding several roles in
			// the company still yields several rows and only the first is returned; with no ORDER
			// BY the query does not fix which one.
			String Query = String.Format(@"SELECT DISTINCT ON (a.role_id)
                                            	a.*
                                            FROM company_role a
                                            JOIN person_company_role b ON a.role_id = b.role_id AND a.company_id = b.company_id
                                            WHERE b.person_id = {0} AND a.company_id = {1};", personID, companyID);
			return QueryContext<CompanyRole>(Query).FirstOrDefault();
		}

		public bool IsDefaultMemberRoleExists(int roleId, int companyId)
		{
			// Checks whether another role in the company is already flagged as the default member
			// role; excluding roleId lets a role that is itself the default be saved again without
			// counting itself.
			String Query = String.Format(@"SELECT COUNT(*) > 0 FROM company_role WHERE company_id = {0} AND role_id <> {1} AND is_default_member_role = true", companyId, roleId);
			return QueryContext<bool>(Query).FirstOrDefault();
		}

		public List<PermissionNode> GetSystemModulePermissions()
		{
			// "order" is double-quoted because ORDER is a reserved word, and comments is aliased
			// to permission_help_link to fill that PermissionNode property.
			String Query = String.Format(@"SELECT
											node_id,
											parent_id,
											title,
											depth_level,
											permission_types,
											minimum_licence,
											description,
											comments as permission_help_link,
											pcode,
											""order"",
                                                show_dropdown
                                           FROM sys_module_permissions;");

			return QueryContext<PermissionNode>(Query).ToList();
		}
		public List<PermissionNode> GetCompanyRolePermissions(int companyID)
		{
			// Returns every module permission node with permission_value_pcode fixed at '1000' on
			// each row, without reading any role's stored values.
			String Query = String.Format(@"SELECT
	                                        node_id,
	                                        parent_id,
	                                        depth_level,
	                                        pcode,
	                                        minimum_licence,
	                                        permission_types,
	                                        title,
	                                        description,
	                                        comments as permission_help_link,
	                                        ""order"",
                                            '1000' as permission_value_pcode
                                           FROM
	                                        sys_module_permissions;");

			return QueryContext<PermissionNode>(Query).ToList();
		}

		public List<PermissionNode> GetCompanyRolePermissionsByRoleID(int roleID, int companyID)
		{
			// The role and company filters sit in the LEFT JOIN's ON clause rather than WHERE, so
			// every module permission appears even when the role has no stored row, and COALESCE
			// turns the missing ids and value into 0; DISTINCT ON (per.pcode) keeps one row per
			// permission code.
			String Query = String.Format(@"SELECT DISTINCT ON (per.pcode)
                                            COALESCE(rol_per.role_id,0) as role_id,
                                            COALESCE(rol_per.permission_id,0) as permission_id,
                                            per.node_id,
                                            per.parent_id,
                                            COALESCE(rol_per.company_id,0) as company_id,
                                            per.depth_level,
                                            per.pcode,
                                            per.minimum_licence,
                                            per.permission_types,
                                            COALESCE(rol_per.permission_value_pcode,0) as permission_value_pcode,
                                            per.title,
                                            per.description,
                                            per.comments AS permission_help_link,
                                            per. ORDER
                                            FROM sys_module_permissions per
                                            LEFT JOIN company_role_module_permissions rol_per ON rol_per.pcode = per.pcode and rol_per.role_id = {0} and  rol_per.company_id = {1}", roleID, companyID);

			return QueryContext<PermissionNode>(Query).ToList();
		}

		public List<CompanyRoleModulePermissions> GetCompanyRoleModulePermissionsByRoleID(int roleID, int companyID)
		{
			String Query = String.Format(@"SELECT * FROM company_role_module_permissions WHERE role_id = {0} AND company_id = {1};", roleID, companyID);
			return QueryContext<CompanyRoleModulePermissions>(Query).ToList();
		}

		public List<CompanyRoleModulePermissions> GetCompanyRoleModulePermissionsByCompanyID(int companyID)
		{
			String Query = String.Format(@"SELECT permission_id, role_id, company_id, comments, pcode, permission_value_pcode FROM company_role_module_permissions WHERE company_id = {0};", companyID);
			return QueryContext<CompanyRoleModulePermissions>(Query).ToList();
		}

		public List<CompanyRoleModulePermissionInfo> GetRoleModulePermissionsOrDefault(int roleID)
		{
			// Same left-join pattern filtered by role only: every pcode is listed, with
			// permission_value 0 when the role has no stored value for it.
			String Query = String.Format(@"SELECT smp.pcode, coalesce(crmp.permission_value_pcode,0) AS permission_value
											FROM sys_module_permissions smp
											LEFT JOIN company_role_module_permissions crmp ON smp.pcode = crmp.pcode AND crmp.role_id = {0};", roleID);
			return QueryContext<CompanyRoleModulePermissionInfo>(Query).ToList();
		}

		public CompanyRoleModulePermissions InsertCompanyRoleModulePermission(CompanyRoleModulePermissions permToAdd)
		{
			// Text fields are escaped and quoted, ids are inserted unquoted, and RETURNING hands
			// back the row with its generated permission_id.
			String Query = String.Format(@"INSERT INTO company_role_module_permissions(role_id,company_id,comments,pcode,permission_value_pcode)
							VALUES ( {0}, {1}, '{2}', '{3}', '{4}')
                            RETURNING permission_id,role_id,company_id,comments,pcode,permission_value_pcode;",
			permToAdd.role_id, permToAdd.company_id, EscapeSqlLiteral(permToAdd.comments), EscapeSqlLiteral(permToAdd.pcode), EscapeSqlLiteral(permToAdd.permission_value_pcode));
			return QueryContext<CompanyRoleModulePermissions>(Query).FirstOrDefault();
		}

		public CompanyRoleModulePermissions UpdateCompanyRoleModulePermission(CompanyRoleModulePermissions permToUpdate)
		{
			// Matches rows by role_id and pcode and returns the object passed in as it is, not a
			// re-read row, so any value the database changes on write is not reflected.
			String Query = String.Format(@"UPDATE company_role_module_permissions
                                            SET comments = '{0}',
                                                permission_value_pcode = '{1}'
                                            WHERE role_id = {2} AND pcode = '{3}';", EscapeSqlLiteral(permToUpdate.comments), EscapeSqlLiteral(permToUpdate.permission_value_pcode), permToUpdate.role_id, EscapeSqlLiteral(permToUpdate.pcode));
			ExecuteQuery(Query);
			return permToUpdate;
		}

		public List<RolePermissionDTO> SaveCompanyRolePermissionDetails(int roleID, List<RolePermissionDTO> permissions, int companyID)
		{
			// The connection has to be open before BeginTransaction can be called on it.
			EnsureOpenConnection();
			using (var trx = context.conn.BeginTransaction())
			{
				try
				{
					// Deleting all of the role's permission rows first and then inserting the
					// supplied list makes that list the role's whole permission set; an empty list
					// leaves the role with none. Each p.permission_type is stored as
					// permission_value_pcode, with comments as an empty string.
					ExecuteQuery(string.Format(@"DELETE FROM company_role_module_permissions WHERE role_id = {0};", roleID));
					permissions.ForEach(p =>
					{
						ExecuteQuery(string.Format(@"INSERT INTO company_role_module_permissions(role_id, company_id,comments,pcode,permission_value_pcode) VALUES ({0}, {1},'','{2}','{3}');", roleID, companyID, EscapeSqlLiteral(p.pcode), EscapeSqlLiteral(p.permission_type)));
					});

					trx.Commit();
				}
				catch (Exception)
				{
					// A failure in the delete or any insert rolls back the transaction, then
					// rethrows the original exception to the caller.
					trx.Rollback();
					throw;
				}

			}
			// Returns the input list unchanged; generated permission ids are not read back.
			return permissions;
		}

		public List<int> GetCompanyRoleRelatedRoleIDs(int roleID)
		{
			// Resolves the related role codes stored for roleID to role ids by matching
			// company_role.code; that match is not restricted by company_id, so every role with a
			// listed code is returned.
			var query = $@"
			select role_id from company_role
			where code in (
				select related_role_code from company_role_related_role where role_id = {roleID}
			);";

			return QueryContext<int>(query).ToList();
		}
	}
}
