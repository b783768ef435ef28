/*
 * Keeps, for each ticket parameter, one row per company role that may see it, keyed by the pair
 * (param_id, role_id). A CompanyRoleRepository built from the same connection settings or context
 * supplies the company's roles. The methods compare those roles with the stored rows to report
 * visibility, where the list {-1} stands for every role. They also make a parameter visible to all
 * roles, filter a person's parameter settings by role, and keep rows in step when roles are
 * created or deleted. Filters are built as text from integer arguments.
 */
using BTInfra.Data;
using BTInfra.Data.Dapper;
using Dapper;
using log4net;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes
{
    public class TicketParamRoleVisibleRepository : DapperRepository<TicketParamRoleVisible>
    {
        /// <summary>
        /// Created in both constructors with key column "role_id". Every method here uses it for
        /// the company's role list or role count.
        /// </summary>
        public CompanyRoleRepository roleRepo;

        public TicketParamRoleVisibleRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) {
            roleRepo = new CompanyRoleRepository(connstr, providerName, "role_id");
        }

        public TicketParamRoleVisibleRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) {
            roleRepo = new CompanyRoleRepository(ctx, "role_id");
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT	param_id,role_id,create_date,create_user,last_update,last_user,company_id
                        FROM company_ticket_param_role_visible {where} {orderby};";
            }

        }
        public override string countSql {

            get
            {
                return @"SELECT count(param_id) FROM company_ticket_param_role_visible {where};";
            }

        }
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO company_ticket_param_role_visible(param_id,role_id,create_date,create_user,last_update,last_user,company_id)
						VALUES ( :param_id, :role_id, now(), :create_user, now(), :last_user, :company_id)
                        RETURNING param_id,role_id,create_date,create_user,last_update,last_user,company_id;";
            }
        }

        public override string updateSql
        {
            get
            {
                // param_id and role_id appear in both SET and WHERE, so a matched row keeps its
                // key. Only last_user and last_update change, and last_update is taken from the
                // entity rather than from now().
                return @"UPDATE company_ticket_param_role_visible 
                            SET param_id=:param_id,
                            role_id=:role_id,
                            last_update=:last_update,
                            last_user=:last_user
                         WHERE param_id=:param_id AND role_id=:role_id
                            RETURNING param_id,role_id,create_date,create_user,last_update,last_user,company_id;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Removes the row outright, unlike the soft deletes used for categories.
                return @"DELETE FROM company_ticket_param_role_visible WHERE param_id=:param_id AND role_id=:role_id;";
            }
        }
        /// <summary>
        /// The result is decided by counting, not by comparing ids. If the parameter has as many
        /// rows as the company has roles, it returns {-1}; otherwise it returns the listed role
        /// ids. Example: with 4 roles and rows for all 4, the result is {-1}; with rows only for
        /// roles 7 and 9, it is {7, 9}. A company with no roles and no rows also yields {-1}.
        /// </summary>
        public List<int> GetRoleIDsParamRolesVisibility(int param_id, int companyID)
        {
            List<TicketParamRoleVisible> tparve = GetData("param_id=" + param_id + " and company_id=" + companyID).ToList();
            int roleC = roleRepo.GetTotalCount("company_id=" + companyID);

            if (tparve.Count == roleC)
            {
                return new List<int>() { -1 };
            }
            else
                return tparve.Select(x=>x.role_id).ToList();
        }

        /// <summary>
        /// Makes the parameter visible to every current company role and returns only the rows it
        /// inserted. Example: roles {1, 2, 3} and existing rows {2, 5} lead to inserts for 1 and 3,
        /// removal of 2 from the working list, and deletion of the row for 5. The rows for 1 and 3
        /// are returned.
        /// </summary>
        public List<TicketParamRoleVisible> InsertAllParamRoles(int param_id, int personID, int companyID)
        {
            List<CompanyRole> realRoles = roleRepo.GetCompanyRolesByCompanyID(companyID);
            List<TicketParamRoleVisible> actualParamRoles = GetData("param_id=" + param_id + " and company_id=" + companyID).ToList();
            var new_inserted = new List<TicketParamRoleVisible>();

            foreach (CompanyRole role in realRoles)
            {
                if(!actualParamRoles.Any(x=>x.role_id == role.role_id))
                {
                    new_inserted.Add(Insert(new TicketParamRoleVisible() { company_id = companyID, param_id=param_id, role_id=role.role_id, create_user=personID, last_user=personID }));
                }
                else
                {
                    if(actualParamRoles.Count > 0)
                    {
                        actualParamRoles.RemoveAll(x => x.role_id == role.role_id);
                    }
                }
            }

            // What is left here are rows whose role is no longer among the company's roles.
            foreach(TicketParamRoleVisible ptickparm in actualParamRoles)
            {
                Delete(ptickparm);
            }

            return new_inserted;
        }

        /// <summary>
        /// Removes, from the caller's list itself, every setting whose param_id has no visibility
        /// row for the person's role, then returns that same list instance.
        /// </summary>
        public List<TicketParamSettings> DecideWhatParamsToShowBasedOnPersonRole(List<TicketParamSettings> ActiveSettings, int personID, int companyID)
        {
            CompanyRole personRole =  roleRepo.GetCompanyRoleByPersonID(personID, companyID);
            List<TicketParamRoleVisible> tparve = GetData("company_id=" + companyID).ToList();

            // The loop runs over a separate list built from Clone calls, so RemoveAll on
            // ActiveSettings does not change the sequence being enumerated.
            foreach(TicketParamSettings item in ActiveSettings.Select(item => item.Clone(item)).ToList())
            {
                if(!tparve.Any(x=>x.param_id == item.param_id && x.role_id == personRole.role_id))
                {
                    ActiveSettings.RemoveAll(x => x.param_id == item.param_id);
                }
            }

            return ActiveSettings;
        }

        /// <summary>
        /// Extends visibility to the new role only for parameters that were visible to every other
        /// role. rolesC already includes the new role, so such a parameter has rolesC - 1 rows.
        /// Example: with 5 roles now, a parameter with 4 rows gets a row for roleID, while one with
        /// 2 rows does not. Parameters with no rows at all are not in allParams.
        /// </summary>
        public void InsertParamRoleAfterCreateNewRole(int roleID, int personID, int companyID)
        {
            int rolesC = roleRepo.GetTotalCount("company_id=" + companyID);

            // DISTINCT ON (param_id) returns one row per parameter id. Only param_id is read from
            // each row.
            List<TicketParamRoleVisible> allParams = QueryContext<TicketParamRoleVisible>(
                    string.Format(@"SELECT DISTINCT ON (param_id)
                                                                                                             * 
                                                                                                            FROM company_ticket_param_role_visible WHERE company_id = {0};", companyID)
                ).ToList();


            foreach (var ap in allParams) {

                // Runs one count query per parameter.
                int paramc = GetTotalCount("param_id=" + ap.param_id + " and company_id=" + companyID);

                if(rolesC == (paramc + 1))
                {
                    Insert(new TicketParamRoleVisible() { company_id = companyID, param_id = ap.param_id, role_id = roleID, create_user = personID, last_user = personID });
                }
            }
        }

        /// <summary>
        /// Each row is deleted by its (param_id, role_id) key.
        /// </summary>
        public void DeleteParamAfterDeleteRole(int roleID, int companyID)
        {
            List<TicketParamRoleVisible> params_roles = GetData("role_id=" + roleID + " and company_id=" + companyID).ToList();

            foreach (TicketParamRoleVisible tparr in params_roles)
            {
                Delete(tparr);
            }
        }
    }
}
