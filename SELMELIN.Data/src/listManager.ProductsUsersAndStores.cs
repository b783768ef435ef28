/*
 * Builds lookup lists for one company: product categories, global product types, request rules,
 * users, roles, stores and store groups, mostly as Generic_ListItem entries with id, code and
 * description. Entity queries go through the db context, user and role lists through raw SQL on
 * db.Database, and store lists through an SQLExecute session driven by a PagingExtender filter on
 * company_id. Where users and roles, or stores and groups, share one list, each kind comes as a
 * block in a fixed order and is tagged through code and a prefixed customid. The try-wrapped
 * methods log the exception message with a method tag and return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.Data.EntityModels;
using Dapper;
using SELMELIN.Data.Data_Helpers;
using Npgsql;
using System.Data;
using System.Linq.Dynamic;
using SELMELIN.Data.Entity;
using System.Data.Entity;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        #region Generic_Lists
        /// <summary>
        /// Only description, category_id and code are selected in the query; the rows are
        /// materialized by the first ToList and then copied into Generic_ListItem objects in
        /// memory.
        /// </summary>
        public List<Generic_ListItem> ProductCategories(int Company_ID)
        {
            try
            {
                return db.company_product_category
                    .Where(o => o.company_id == Company_ID)
                    .Select(o => new
                    {
                        description = o.description,
                        id = o.category_id,
                        code = o.code
                    })
                    .ToList()
                    .Select(x => new Generic_ListItem()
                    {
                        description = x.description,
                        id = x.id,
                        code = x.code
                    }).ToList();
            }
            catch (Exception ex)
            {
                // Returns null rather than an empty list, so callers must treat null as a failed
                // read and an empty list as a company with no categories.
                ErrorHandler.ErrorLog(ex.Message,"Data:listManager:ProductCategories","");
                return null;
            }
            
        }
        /// <summary>
        /// Reads the same company_product_category rows, filter and fields as ProductCategories, so
        /// both methods return the same list for a given company.
        /// </summary>
        public List<Generic_ListItem> ProductGroups(int Company_ID)
        {
            try
            {
                return db.company_product_category
                    .Where(o => o.company_id == Company_ID)
                    .Select(o => new
                    {
                        description = o.description,
                        id = o.category_id,
                        code = o.code
                    })
                    .ToList()
                    .Select(x => new Generic_ListItem()
                    {
                        description = x.description,
                        id = x.id,
                        code = x.code
                    }).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ProductGroups","");
                return null;
            }
        }
        /// <summary>
        /// Joins each global type to its translations on type_id and keeps the translations whose
        /// language matches after lowercasing both sides, so "EN" and "en" select the same rows.
        /// The id and name come from the translation, the code from the type itself.
        /// </summary>
        public List<Generic_ListItem> GlobalProductTypes(string language)
        {
            try
            {
                return db.sys_global_product_types
                    .Join(db.sys_global_product_types_translation,
                        o => o.type_id,
                        t => t.type_id,
                        (o, t) => new { o, t }
                        ).Where(h => h.t.language.ToLower() == language.ToLower())
                        .Select(x => new Generic_ListItem()
                        {
                            id = x.t.type_id,
                            description = x.t.type_name,
                            code = x.o.type_code
                        }).ToList()
                        .Select(x => new Generic_ListItem()
                        {
                            id = x.id,
                            description = x.description,
                            code = x.code
                        }).ToList();
            }
            catch (Exception ex)
            {
                // The requested language is passed as the third argument so the log entry shows
                // which translation failed.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GlobalProductTypes", language);
                return null;
            }
        }
        public List<Generic_ListItem> RequestRules(int Company_ID)
        {
            try
            {
                // Rules with active false are left out, so a deactivated rule disappears from the
                // list without being deleted.
                return db.quote_request_rule
                    .Where(r => r.company_id == Company_ID && r.active == true)
                    .Select(r => new Generic_ListItem()
                    {
                        id = r.id,
                        code = r.code,
                        description = r.description
                    }).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:RequestRules", "");
                return null;
            }
        }
        /// <summary>
        /// No try block here, so a database error reaches the caller instead of being logged and
        /// turned into null.
        /// </summary>
        public List<Generic_DropdownList> CompanyUsersDrop(int company_ID)
        {
            // company_users is called with ordering, limit/offset and language passed as text
            // arguments; users come back sorted by name then surname, with the display text built
            // as "name surname".
            string sqlUsers = String.Format("select person_id as value, name||' '||surname as text from company_users({0},' ORDER BY name, surname ',' LIMIT ALL OFFSET 0','EN')", company_ID);
            IEnumerable<Generic_DropdownList> users = db.Database.SqlQuery<Generic_DropdownList>(sqlUsers);

            string sqlRoles = String.Format("select role_id as value, description as text from company_role where company_id = {0} order by description", company_ID);
            var roles = db.Database.SqlQuery<Generic_DropdownList>(sqlRoles);

            // Concat sets the users first and the roles after them; both queries run only when
            // ToList enumerates the result. User and role ids share the value field with nothing
            // else telling them apart.
            users = users.Concat(roles);

            return users.ToList<Generic_DropdownList>();
        }
        public List<Generic_ListItem> CompanyUsers(int company_ID)
        {
            // Each user row gets code "user", a customid of "u_" plus its person_id and
            // custom_int_id 0, so for example person 42 becomes "u_42".
            string sqlUsers = String.Format("select person_id as id, name||' '||surname as description, 'user'::character varying as code, 'u_'||person_id as customid, 0 as custom_int_id from company_users({0},' ORDER BY name, surname ',' LIMIT ALL OFFSET 0','EN')", company_ID);
            IEnumerable<Generic_ListItem> users = db.Database.SqlQuery<Generic_ListItem>(sqlUsers);

            // Like the user query, roles are those of company_ID only; the r_ and u_ customid
            // prefixes keep user and role entries distinguishable when their numeric ids collide.
            string sqlRoles = String.Format("select role_id as id, description as description, 'role' as code, 'r_'||role_id as customid, 0 as custom_int_id from company_role where company_id = {0} order by description", company_ID);
            var roles = db.Database.SqlQuery<Generic_ListItem>(sqlRoles);

            users = users.Concat(roles);

            return users.ToList<Generic_ListItem>();
        }
        public List<Generic_DropdownList> CompanyUsersDropdown(int company_ID)
        {
            // Unlike the other user lists this calls search_company_users and reads whole rows
            // into CompanyUser, with company_id also returned under the alias company.
            string sqlUsers = String.Format("select *,company_id company from search_company_users({0},' ORDER BY name, surname ',' LIMIT ALL OFFSET 0','EN')", company_ID);
            // The projection to value and text runs in memory on the materialized rows.
            var users = db.Database.SqlQuery<CompanyUser>(sqlUsers).Select(u => new Generic_DropdownList()
            {
                value = u.person_id,
                text = u.name + " " +u.surname
            });
            return users.ToList<Generic_DropdownList>();
        }
        public List<Generic_ListItem> CompanyRoles(int company_ID)
        {
            // Gives the same roles as the second half of CompanyUsers, but customid is built in C#
            // and custom_int_id is left at its default.
            string sqlUsers = "select * from company_role where company_id=" + company_ID + " order by description";
            var roles = db.Database.SqlQuery<company_role>(sqlUsers).Select(u => new Generic_ListItem()
            {
                id = u.role_id,
                description = u.description,
                code = "role",
                customid = "r_" + u.role_id
            });
            return roles.ToList<Generic_ListItem>();
        }
        public List<Generic_ListItem> CompanyStoresOnly(int company_ID)
        {
            try
            {
                List<Generic_ListItem> stores = new List<Generic_ListItem>();
                // The only filter is company_id equals the given id, written as its string form;
                // sort and quick filter lists are empty.
                var pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode("", "", "", "") { key = "company_id", mark = "equals", value = company_ID.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // The SQLExecute session is disposed when the using block ends, after the rows
                // have been copied into stores.
                using (var se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<CompanyStore> pagedStores = se.Select<CompanyStore>(pe.GetExtender<CompanyStore>(dbType.POSTGRE), false);
                    foreach(var s in pagedStores)
                    {
                        var store = new Generic_ListItem();
                        store.id = s.store_id;
                        // Here code carries the store's own store_code, whereas CompanyStores puts
                        // the fixed word "store" in code.
                        store.code = s.store_code;
                        store.description = s.description;
                        store.customid = "s_" + s.store_id;
                        stores.Add(store);
                    }
                }
                // ToList returns a new copy of stores, with the same items in the same order.
                return stores.ToList<Generic_ListItem>();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyStoresOnly", "");
                return null;
            }
        }
        /// <summary>
        /// Stores come first, then store groups, each tagged through code and customid so a caller
        /// can tell them apart: store 7 becomes "s_7" and group 7 becomes "d_7".
        /// </summary>
        public List<Generic_ListItem> CompanyStores(int company_ID)
        {
            try
            {
                List<Generic_ListItem> combinedStores = new List<Generic_ListItem>();

                var pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode("", "", "", "") { key = "company_id", mark = "equals", value = company_ID.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                List<CompanyStoreGroup> pagedGroup = null;
                // Both selects run on the same SQLExecute session before either loop starts.
                using (var se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<CompanyStore> pagedStores = se.Select<CompanyStore>(pe.GetExtender<CompanyStore>(dbType.POSTGRE), false);
                    // The group select uses the same company_id filter and paging settings.
                    pagedGroup = se.Select<CompanyStoreGroup>(pe.GetExtender<CompanyStoreGroup>(dbType.POSTGRE), false);
                    foreach (var s in pagedStores)
                    {
                        var store = new Generic_ListItem();
                        store.id = s.store_id;
                        store.code = "store";
                        store.description = s.description;
                        store.customid = "s_" + s.store_id;
                        combinedStores.Add(store);
                    }
                    // Groups are appended only after every store, so the list order is fixed by
                    // the loops and does not depend on the query order.
                    foreach (var d in pagedGroup)
                    {
                        var group = new Generic_ListItem();
                        group.id = d.store_group_id;
                        group.code = "group";
                        group.description = d.description;
                        group.customid = "d_" + d.store_group_id;
                        combinedStores.Add(group);
                    }
                }

                
                return combinedStores.ToList<Generic_ListItem>();
            }
            catch (Exception ex)
            {
                // Any failure in either select or loop discards the partly built list and returns
                // null.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyStores", "");
                return null;
            }
        }
        #endregion
    }
}
