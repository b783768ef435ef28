/*
 * Keeps, per company, the set of roles allowed to see each product custom field setting. Each row
 * pairs a setting id with a role_id, so update and delete match on both columns and insert writes
 * id explicitly. A CompanyRoleRepository on the same connection or context supplies the company's
 * roles and role counts. The methods compare a setting's rows with those roles to report
 * visibility, add or prune rows so every role is covered, filter settings for one person's role,
 * and keep rows in step when a role is created or deleted.
 */
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
	public class MyWalletProductCustomFieldRoleVisibleRepository : DapperRepository<MyWalletProductCustomFieldRoleVisible>
	{
        /// <summary>
        /// Created by each constructor with key column role_id, on this repository's connection
        /// string or DapperContext.
        /// </summary>
        public CompanyRoleRepository roleRepo;
        public MyWalletProductCustomFieldRoleVisibleRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            roleRepo = new CompanyRoleRepository(connstr, providerName, "role_id");
        }

        public MyWalletProductCustomFieldRoleVisibleRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
            roleRepo = new CompanyRoleRepository(ctx, "role_id");
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,role_id,create_date,create_user,last_update,last_user,company_id
                        FROM mywallet_version_history_product_custom_field_role_visible {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_version_history_product_custom_field_role_visible {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mywallet_version_history_product_custom_field_role_visible(id,role_id,create_date,create_user,last_update,last_user,company_id)
						VALUES ( :id, :role_id, now(), :create_user, now(), :last_user, :company_id)
                        RETURNING id,role_id,create_date,create_user,last_update,last_user,company_id;";
            }
        }

        public override string updateSql
        {
            get
            {
                return @"UPDATE mywallet_version_history_product_custom_field_role_visible 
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
                return @"DELETE FROM mywallet_version_history_product_custom_field_role_visible WHERE id=:id AND role_id=:role_id;";
            }
        }

        /// <summary>
        /// Counts, not role ids, are compared. If a company has 4 roles and the setting has 4 rows,
        /// the result is the single value -1 instead of the ids; with 3 rows it is those 3 role
        /// ids. A company with no roles and a setting with no rows also gives -1.
        /// </summary>
        public List<int> GetRoleIDsParamRolesVisibility(int id, int companyID)
        {
            var roleVis = GetData("id=" + id + " and company_id=" + companyID).ToList();
            var totalItems = roleRepo.GetTotalCount("company_id=" + companyID);

            if(roleVis.Count == totalItems)
            {
                return new List<int>() { -1 };
            }

            return roleVis.Select(x => x.role_id).ToList();
        }

        /// <summary>
        /// Afterwards the setting has a row for each current company role. Only the newly inserted
        /// rows are returned.
        /// </summary>
        public List<MyWalletProductCustomFieldRoleVisible> InsertAllParamRoles(int id, int personID, int companyID)
        {
            var roles = roleRepo.GetCompanyRolesByCompanyID(companyID);
            var roleVis = GetData("id=" + id + " and company_id=" + companyID).ToList();
            var returnList = new List<MyWalletProductCustomFieldRoleVisible>();

            foreach (var role in roles)
            {
                // A role without a row gets one inserted. A role that already has one is dropped
                // from roleVis, so what remains there after the loop belongs to roles the company
                // no longer lists.
                if (!roleVis.Any(x => x.role_id == role.role_id))
                {
                    returnList.Add(Insert(new MyWalletProductCustomFieldRoleVisible
                    {
                        company_id = companyID,
                        id = id,
                        role_id = role.role_id,
                        create_user = personID,
                        last_user = personID
                    }));
                }
                else if (roleVis.Count > 0)
                {
                    roleVis.RemoveAll(x => x.role_id == role.role_id);
                }
            }

            // Deletes those leftover rows one at a time.
            foreach (var item in roleVis)
            {
                Delete(item);
            }

            return returnList;
        }

        /// <summary>
        /// Keeps a setting only if a visibility row exists for its id and the person's role. The
        /// passed list itself is changed and returned.
        /// </summary>
        public List<MyWalletProductCustomFieldSetting> DecideWhatParamsToShowBasedOnPersonRole(List<MyWalletProductCustomFieldSetting> ActiveSettings, int personID, int companyID)
        {
            var personRole = roleRepo.GetCompanyRoleByPersonID(personID, companyID);
            var roleVis = GetData("company_id=" + companyID).ToList();

            // The loop walks a separate list of clones so that RemoveAll can change ActiveSettings
            // while the loop runs.
            foreach (var item in ActiveSettings.Select(item => item.Clone(item)).ToList())
            {
                if (!roleVis.Any(x => x.id == item.id && x.role_id == personRole.role_id))
                {
                    ActiveSettings.RemoveAll(x => x.id == item.id);
                }
            }

            return ActiveSettings;
        }

        /// <summary>
        /// Adds the new role to every setting that was visible to all the other roles. totalItems
        /// must already include the new role. With 5 roles counted, a setting with 4 rows gets a
        /// fifth, while a setting with 2 rows is left alone.
        /// </summary>
        public void InsertParamRoleAfterCreateNewRole(int roleID, int personID, int companyID)
        {
            var totalItems = roleRepo.GetTotalCount("company_id=" + companyID);
            // DISTINCT ON (id) returns one row per setting id, so each setting is checked once;
            // settings with no rows at all are never visited.
            var roleVis = QueryContext<MyWalletProductCustomFieldRoleVisible>(string.Format(@"SELECT DISTINCT ON (id)
                                                                                                             * 
                                                                                                            FROM mywallet_version_history_product_custom_field_role_visible WHERE company_id = {0};", companyID)).ToList();

            foreach (var item in roleVis)
            {
                var totalCount = GetTotalCount("id=" + item.id + " and company_id=" + companyID);

                if (totalItems == (totalCount + 1))
                {
                    Insert(new MyWalletProductCustomFieldRoleVisible
                    {
                        company_id = companyID,
                        id = item.id,
                        role_id = roleID,
                        create_user = personID,
                        last_user = personID
                    });
                }
            }
        }

        /// <summary>
        /// Each matching row is removed by its own Delete call, which matches on both id and
        /// role_id.
        /// </summary>
        public void DeleteParamAfterDeleteRole(int roleID, int companyID)
        {
            var data = GetData("role_id=" + roleID + " and company_id=" + companyID).ToList();

            foreach (var item in data)
            {
                Delete(item);
            }
        }
    }
}
