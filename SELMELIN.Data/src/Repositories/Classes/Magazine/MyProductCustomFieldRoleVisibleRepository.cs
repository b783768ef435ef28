/*
 * Records which company roles may see each product custom field setting, with one row per pair of
 * setting id and role_id. It relies on a CompanyRoleRepository for the company's full role list
 * and treats a setting with a row for every role as visible to all. The role hooks keep that state
 * true when roles are created or removed. DecideWhatParamsToShowBasedOnPersonRole filters a list
 * of settings down to those the person's role may see.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Dapper;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class MyProductCustomFieldRoleVisibleRepository : DapperRepository<MyProductCustomFieldRoleVisible>
    {
        /// <summary>
        /// Built on the same connection string or context as this repository and keyed on role_id.
        /// </summary>
        public CompanyRoleRepository roleRepo;
        public MyProductCustomFieldRoleVisibleRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            roleRepo = new CompanyRoleRepository(connstr, providerName, "role_id");
        }

        public MyProductCustomFieldRoleVisibleRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
            roleRepo = new CompanyRoleRepository(ctx, "role_id");
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,role_id,create_date,create_user,last_update,last_user,company_id
                        FROM mag_my_product_custom_field_role_visible {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_my_product_custom_field_role_visible {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // The id is supplied by the caller, since it is the setting's id rather than a
                // generated key.
                return @"INSERT INTO mag_my_product_custom_field_role_visible(id,role_id,create_date,create_user,last_update,last_user,company_id)
						VALUES ( :id, :role_id, now(), :create_user, now(), :last_user, :company_id)
                        RETURNING id,role_id,create_date,create_user,last_update,last_user,company_id;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Rows are matched on both id and role_id, because the same id appears once per
                // visible role.
                return @"UPDATE mag_my_product_custom_field_role_visible 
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
                return @"DELETE FROM mag_my_product_custom_field_role_visible WHERE id=:id AND role_id=:role_id;";
            }
        }

        /// <summary>
        /// Compares counts only: with 4 company roles and 4 rows, the result is [-1], meaning all
        /// roles; with 2 rows, it is those 2 role ids. A company with no roles and no rows also
        /// gives [-1].
        /// </summary>
        public List<int> GetRoleIDsParamRolesVisibility(int id, int companyID)
        {

            List<MyProductCustomFieldRoleVisible> obj = base.GetData(String.Concat("id=", id, " and company_id=", companyID)).ToList();
            int total = roleRepo.GetTotalCount(String.Concat("company_id=", companyID));

            if (obj.Count == total)
            {
                return new List<int> { -1 };
            }
            else
            {
                return obj.Select(x => x.role_id).ToList<int>();
            }
        }

        /// <summary>
        /// Makes a setting visible to exactly the company's current roles. Missing pairs are
        /// inserted, and rows for roles no longer listed are deleted. Only the newly inserted rows
        /// are returned.
        /// </summary>
        public List<MyProductCustomFieldRoleVisible> InsertAllParamRoles(int id, int personID, int companyID)
        {
            List<CompanyRole> roles = roleRepo.GetCompanyRolesByCompanyID(companyID);
            List<MyProductCustomFieldRoleVisible> visible = base.GetData(String.Concat("id=", id, " and company_id=", companyID)).ToList();

            List<MyProductCustomFieldRoleVisible> modifiedInfo= new List<MyProductCustomFieldRoleVisible>();

            foreach (CompanyRole role in roles)
            {
                // With roles A and B and existing rows B and C, this inserts A and drops B from
                // the working list, leaving C to be deleted below.
                if (!visible.Any(x => x.role_id == role.role_id))
                {
                    modifiedInfo.Add(base.Insert(new MyProductCustomFieldRoleVisible
                    {
                        company_id = companyID,
                        id = id,
                        role_id = role.role_id,
                        create_user = personID,
                        last_user = personID
                    }));
                }
                else if (visible.Count > 0)
                {
                    visible.RemoveAll(x => x.role_id == role.role_id);
                }
            }

            // Whatever is left matched no current role, so it is removed row by row.
            foreach (var remainVisible in visible)
            {
                base.Delete(remainVisible);
            }

            return modifiedInfo;
        }

        /// <summary>
        /// Removes, from the same list the caller passed in, every setting that has no visibility
        /// row for the person's role, and returns that list.
        /// </summary>
        public List<MyProductCustomFieldSetting> DecideWhatParamsToShowBasedOnPersonRole(List<MyProductCustomFieldSetting> ActiveSettings, int personID, int companyID)
        {
            CompanyRole personRole = roleRepo.GetCompanyRoleByPersonID(personID, companyID);
            List<MyProductCustomFieldRoleVisible> visibleroles = base.GetData(String.Concat("company_id=",companyID)).ToList();
            // The loop walks a separate cloned list, so removing items from ActiveSettings does
            // not disturb the enumeration.
            foreach (MyProductCustomFieldSetting item in ActiveSettings.Select(item => item.Clone(item)).ToList<MyProductCustomFieldSetting>())
            {
                if (!visibleroles.Any(x => x.id == item.id && x.role_id == personRole.role_id)) {
                    ActiveSettings.RemoveAll(x => x.id == item.id);
                }
            }

            return ActiveSettings;
        }
        
        /// <summary>
        /// Must run after the new role exists, so that total includes it. A setting gets a row for
        /// the new role only when it already had rows for all other roles. With 5 roles, a setting
        /// with 4 rows gains one, while a setting with 2 rows stays restricted.
        /// </summary>
        public void InsertParamRoleAfterCreateNewRole(int roleID, int personID, int companyID)
        {
            int total = roleRepo.GetTotalCount(String.Concat("company_id=", companyID));

            // DISTINCT ON (id) yields one row per setting, so only settings with at least one
            // visibility row are considered.
            foreach (MyProductCustomFieldRoleVisible item in this.QueryContext<MyProductCustomFieldRoleVisible>(
                String.Format(@"SELECT DISTINCT ON (id)
                                                                                     * 
                                                                                    FROM mag_my_product_custom_field_role_visible WHERE company_id = {0};", companyID)))
            {
                int counter = base.GetTotalCount(String.Concat("id=", item.id, " and company_id=", companyID));

                if (total == counter+1)
                {
                    base.Insert(new MyProductCustomFieldRoleVisible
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
        /// Deletes every visibility row of the removed role within the company, one base Delete
        /// call per row.
        /// </summary>
        public void DeleteParamAfterDeleteRole(int roleID, int companyID)
        {
            foreach (var item in base.GetData(String.Concat("role_id=", roleID, " and company_id=", companyID)).ToList())
            {
                base.Delete(item);
            }
        }
    }
}
