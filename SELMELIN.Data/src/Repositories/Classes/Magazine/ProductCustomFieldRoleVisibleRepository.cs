/*
 * Records which company roles may see each product custom field, as rows in
 * `mag_product_custom_field_role_visible`. The rows are keyed by the pair (field `id`, `role_id`).
 * A nested `CompanyRoleRepository` supplies the company's role list and role count. With those it
 * can mark a field visible to all roles and filter a settings list down to the caller's role. It
 * also adds a newly created role to fields that were open to every role, and removes a deleted
 * role's rows.
 */
using BTInfra.Data;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.Magazine;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class ProductCustomFieldRoleVisibleRepository : DapperRepository<ProductCustomFieldRoleVisible>
    {
        #region plugins
        /// <summary>
        /// Built on the same connection string or context as this repository, with `role_id` as its
        /// key column.
        /// </summary>
        public CompanyRoleRepository roleRepo;

        public ProductCustomFieldRoleVisibleRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) {
            roleRepo = new CompanyRoleRepository(connstr, providerName, "role_id");
        }
        public ProductCustomFieldRoleVisibleRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) {
            roleRepo = new CompanyRoleRepository(ctx, "role_id");
        }
        #endregion




        public override string selectSql
        {
            get
            {
                return @"SELECT	id,role_id,create_date,create_user,last_update,last_user,company_id
                        FROM mag_product_custom_field_role_visible {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mag_product_custom_field_role_visible {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // `id` is supplied by the caller because it is the custom field's id, not a
                // generated key. Both timestamps come from `now()` rather than from the object.
                return @"INSERT INTO mag_product_custom_field_role_visible(id,role_id,create_date,create_user,last_update,last_user,company_id)
						VALUES ( :id, :role_id, now(), :create_user, now(), :last_user, :company_id)
                        RETURNING id,role_id,create_date,create_user,last_update,last_user,company_id;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Matches on both `id` and `role_id`, so only the audit fields actually change;
                // the key columns are set to the values they already have.
                return @"UPDATE mag_product_custom_field_role_visible 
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
                return @"DELETE FROM mag_product_custom_field_role_visible WHERE id=:id AND role_id=:role_id;";
            }
        }

        /// <summary>
        /// Returns `[-1]` when the field has as many visibility rows as the company has roles,
        /// otherwise the visible role ids. For example, with 4 roles and 4 rows the result is
        /// `[-1]`; with 3 rows it is those 3 role ids. A company with no roles and no rows also
        /// yields `[-1]`.
        /// </summary>
        public List<int> GetRoleIDsParamRolesVisibility(int id, int companyID)
        {
            var res = GetData("id="+id+" and company_id="+companyID).ToList();
            var count = roleRepo.GetTotalCount("company_id="+companyID);
            if (res.Count == count)
            {
                return new List<int>() { -1 };
            }
            else
            {
                return res.Select(x => x.role_id).ToList();

            }

        }

        /// <summary>
        /// Makes the field visible to every current company role. Each role without a row gets one
        /// inserted, and each role already present is crossed off `getAll`.
        /// </summary>
        public List<ProductCustomFieldRoleVisible> InsertAllParamRoles(int id, int personID, int companyID)
        {
            var allRoles = roleRepo.GetCompanyRolesByCompanyID(companyID);
            var getAll = GetData("id=" + id + " and company_id=" + companyID).ToList();
            var doneInsertedAll = new List<ProductCustomFieldRoleVisible>();

            foreach (var role in allRoles)
            {
                if (!getAll.Any(x => x.role_id == role.role_id))
                {
                    doneInsertedAll.Add(Insert(new ProductCustomFieldRoleVisible()
                    {
                        company_id = companyID,
                        id = id,
                        role_id = role.role_id,
                        create_user = personID,
                        last_user = personID
                    }));
                }
                else if (getAll.Count > 0)
                {
                    getAll.RemoveAll(x => x.role_id == role.role_id);
                }
            }
            // What is left in `getAll` are rows whose role is not in the company role list, and
            // these are deleted. Only the newly inserted rows are returned.
            foreach (var get in getAll)
            {
                Delete(get);
            }
            return doneInsertedAll;
        }


        /// <summary>
        /// Keeps only settings that have a visibility row for the person's role. The loop runs over
        /// clones so that `RemoveAll` can change `ActiveSettings` while it is being iterated. The
        /// caller's list is modified in place and also returned.
        /// </summary>
        public List<ProductCustomFieldSetting> DecideWhatParamsToShowBasedOnPersonRole(List<ProductCustomFieldSetting> ActiveSettings, int personID, int companyID)
        {
            var personRole = roleRepo.GetCompanyRoleByPersonID(personID, companyID);
            var getMyVisibles = GetData("company_id="+companyID).ToList();
            foreach (var item in ActiveSettings.Select(item => item.Clone(item)).ToList())
            {
                if (!getMyVisibles.Any(x => x.id == item.id && x.role_id == personRole.role_id))
                {
                    ActiveSettings.RemoveAll(x => x.id == item.id);
                }
            }
            return ActiveSettings;
        }


        public void InsertParamRoleAfterCreateNewRole(int roleID, int personID, int companyID)
        {
            var countAllRole = roleRepo.GetTotalCount("company_id=" + companyID);
            // `DISTINCT ON (id)` yields one row per custom field, so each field is checked once.
            foreach (var param in QueryContext<ProductCustomFieldRoleVisible>("SELECT DISTINCT ON (id)" +
                                                                                                             "* " +
                                                                                                            "FROM mag_product_custom_field_role_visible WHERE company_id = "+companyID+";").ToList()) {
                var count = GetTotalCount("id=" + param.id + " and company_id=" + companyID);
                // `countAllRole` must already include the new role. A field whose row count is one
                // less was visible to all roles before, so it gains the new role. For example,
                // with 5 roles now and 4 rows, a row is added; with 2 rows the field stays
                // restricted.
                if (countAllRole == count + 1)
                {
                    Insert(new ProductCustomFieldRoleVisible()
                    {
                        company_id = companyID,
                        id = param.id,
                        role_id = roleID,
                        create_user = personID,
                        last_user = personID
                    });
                }
            }
        }


        /// <summary>
        /// Deletes every visibility row of the role in the company, one `Delete` call per row.
        /// </summary>
        public void DeleteParamAfterDeleteRole(int roleID, int companyID)
        {
            var get = GetData("role_id=" + roleID + " and company_id=" + companyID).ToList();
            foreach (var g in get)
            {
                Delete(g);
            }
        }
    }
}
