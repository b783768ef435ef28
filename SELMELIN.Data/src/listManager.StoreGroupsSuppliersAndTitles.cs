/*
 * Builds pick-list data for a company: its stores and store groups, its supplier groups, its
 * supplier companies, and the active titles translated into one language. The two store methods
 * query through an SQLExecute connection, using a PagingExtender whose only filter is the company
 * id, for PostgreSQL. The other methods run LINQ queries against the class's db member. Every
 * method catches any exception, logs it through ErrorHandler with a method-specific tag and
 * returns null, so callers must treat null as failure and an empty list as no matching rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SELMELIN.Utilities;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data.Extenders;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Company;
using SELMELIN.Data.EntityModels;
using Dapper;
using Npgsql;
using static Dapper.SqlMapper;

namespace SELMELIN.Data
{
    /// <summary>
    /// List managers
    /// </summary>
    public partial class listManager
    {
        /// <summary>
        /// Retrieves Store And Group lists
        /// </summary>
        /// <param name="company_ID">The company identifier.</param>
        /// <returns>List&lt;Generic_ListItem&gt;.</returns>
        public List<Generic_ListItem> CompanyStoresAndGroups(int company_ID)
        {
            // Any failure inside the try, including opening the connection or running either
            // select, ends in the catch below, so the caller never receives a partly filled list.
            try
            {
                List<Generic_ListItem> l = new List<Generic_ListItem>();
                // A single extender describes the filter for both selects through GetExtender<T>.
                // Its only filter is company_id equals the id as text, so company 42 becomes the
                // value "42".
                PagingExtender e = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                          key = "company_id",
                          mark = "equals",
                          value = company_ID.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // create the default db connection
                List<SELMELIN.POCOs.Company.CompanyStoreGroup> g = null;
                using (SQLExecute d = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Stores are fetched and added before groups, so the returned list holds every
                    // store first, followed by every group.
                    List<SELMELIN.POCOs.Company.CompanyStore> s = d.Select<SELMELIN.POCOs.Company.CompanyStore>(e.GetExtender<SELMELIN.POCOs.Company.CompanyStore>(dbType.PostgreSQL), false);
                    g = d.Select<SELMELIN.POCOs.Company.CompanyStoreGroup>(e.GetExtender<SELMELIN.POCOs.Company.CompanyStoreGroup>(dbType.PostgreSQL), false);
                    foreach (SELMELIN.POCOs.Company.CompanyStore r in s)
                    {
                        SELMELIN.POCOs.Generic_ListItem t = new SELMELIN.POCOs.Generic_ListItem();
                        // The "s_" prefix keeps store ids apart from group ids that may share the
                        // same number. Store 7 becomes "s_7" and group 7 becomes "g_7", while code
                        // labels the kind of item.
                        t.id = r.store_id; t.code = "store";
                        t.description = r.description;
                        t.customid = "s_" + r.store_id;
                        l.Add(t);
                    }
                    foreach (SELMELIN.POCOs.Company.CompanyStoreGroup r in g)
                    {
                        SELMELIN.POCOs.Generic_ListItem t = new SELMELIN.POCOs.Generic_ListItem();
                        t.id = r.store_group_id; t.code = "group";
                        t.description = r.description;
                        t.customid = "g_" + r.store_group_id;
                        l.Add(t);
                    }
                }
                // ToList hands back a new list copied from l.
                return l.ToList();

            }
            catch (Exception ex)
            {
                // The empty third argument means no extra context is logged. Returning null tells
                // the caller the lookup failed rather than found nothing.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyStores", "");
                return null;
            }
        }

        /// <summary>
        /// Retrieves Company Store Groups as a Listitem
        /// </summary>
        /// <param name="company_ID">The company identifier.</param>
        /// <returns>List&lt;Generic_ListItem&gt;.</returns>
        public List<Generic_ListItem> CompanyStoreGroups(int company_ID)
        {
            // Runs the same filtered group select as CompanyStoresAndGroups, but without the
            // stores, so the items match that method's group entries exactly.
            try
            {
                List<Generic_ListItem> l = new List<Generic_ListItem>();
                // The extender filters on company_id equal to the id as text, the same as in
                // CompanyStoresAndGroups.
                PagingExtender e = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                          key = "company_id",
                          mark = "equals",
                          value = company_ID.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // create the default db connection
                using (SQLExecute d = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    List<SELMELIN.POCOs.Company.CompanyStoreGroup> groups = d.Select<SELMELIN.POCOs.Company.CompanyStoreGroup>(e.GetExtender<SELMELIN.POCOs.Company.CompanyStoreGroup>(dbType.PostgreSQL), false);
                    foreach (SELMELIN.POCOs.Company.CompanyStoreGroup r in groups)
                    {
                        SELMELIN.POCOs.Generic_ListItem t = new SELMELIN.POCOs.Generic_ListItem();
                        t.id = r.store_group_id; t.code = "group";
                        t.description = r.description;
                        // Uses the same "g_" prefix as CompanyStoresAndGroups, so a group selected
                        // from either list carries the same customid.
                        t.customid = "g_" + r.store_group_id;
                        l.Add(t);
                    }
                }
                return l.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyGroups", "");
                return null;
            }
        }

        /// <summary>
        /// Retrieves Supplier Groups
        /// </summary>
        /// <param name="company_ID">The company identifier.</param>
        /// <returns>List&lt;Generic_ListItem&gt;.</returns>
        public List<Generic_ListItem> SupplierGroups(int company_ID)
        {
            try
            {
                // ToList runs the query inside the try, so database errors reach the catch here
                // rather than surfacing later at the caller.
                return db.company_supplier_group.Where(o => o.company_id == company_ID).Select(o => new Generic_ListItem()
                {
                    id = o.group_id,
                    description = o.code,
                    code = o.description
                }).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SupplierGroups", "");
                return null;
            }
        }

        /// <summary>
        /// Retrieves Supplier Companies based on current company
        /// </summary>
        /// <param name="company_ID">The company identifier.</param>
        /// <returns>List&lt;Generic_ListItem&gt;.</returns>
        public List<Generic_ListItem> SupplierCompanies(int company_ID)
        {
            try
            {
                // Joins each supplier link to the company row whose company_id equals the link's
                // supplier_id, then keeps only the links owned by company_ID. Each item therefore
                // describes the supplier company itself. There is no de-duplication, so repeated
                // links to one supplier yield repeated items.
                return db.company_supplier.Join(db.company, p => p.supplier_id, o => o.company_id, (p, o) => new { p, o })
                    .Where(h => h.p.company_id == company_ID)
                    .Select(o => new Generic_ListItem()
                    {
                        id = o.o.company_id,
                        description = o.o.name,
                        code = o.o.code
                    }).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SupplierCompanies", "");
                return null;
            }
        }

        /// <summary>
        /// Retrieves Titles for the given language
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns>List&lt;Generic_ListItem&gt;.</returns>
        public List<Generic_ListItem> Titles(string language)
        {
            try
            {
                // Keeps only titles with active equal to 1 and inner-joins them to their
                // translations on title_id, so a title with no translation in the requested
                // language is left out. Both sides of the language test are lower-cased, so "EN"
                // matches "en". The translated text becomes the description, while code keeps the
                // base title_description.
                return db.sys_title
                    .Where(c => c.active == 1)
                    .Join(db.sys_title_translation, c => c.title_id, t => t.title_id, (c, t) => new { c, t })
                    .Where(t => language.ToLower() == t.t.language.ToLower())
                    .Select(c => new Generic_ListItem()
                    {
                        description = c.t.title_description,
                        id = c.c.title_id,
                        code = c.c.title_description
                    }).ToList();
            }
            catch (Exception ex)
            {
                // The requested language is passed to the log as extra context.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Titles", language);
                return null;
            }
        }

        /// <summary>
        /// Gets the titles.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns>List&lt;Generic_DropdownList&gt;.</returns>
        public List<Generic_DropdownList> GetTitles(string language)
        {
            try
            {
                // Repeats the query from Titles without materialising it. The query runs when the
                // foreach below first enumerates it, which still happens inside the try.
                var data = db.sys_title
                    .Where(c => c.active == 1)
                    .Join(db.sys_title_translation, c => c.title_id, t => t.title_id, (c, t) => new { c, t })
                    .Where(t => language.ToLower() == t.t.language.ToLower())
                    .Select(c => new Generic_ListItem()
                    {
                        description = c.t.title_description,
                        id = c.c.title_id,
                        code = c.c.title_description
                    });
                var data2 = new List<Generic_DropdownList>();
                foreach ( var d in data)
                {
                    // Each dropdown entry takes the title id as its value and the translated
                    // description as its text. The item's code is not carried over.
                    Generic_DropdownList gen = new Generic_DropdownList();
                    gen.value = d.id;
                    gen.text = d.description;
                    data2.Add(gen);
                }
                return data2;
            }
            catch (Exception ex)
            {
                // Logs the language with the error message and returns null, matching Titles.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetTitles", language);
                return null;
            }
        }

    }
}
