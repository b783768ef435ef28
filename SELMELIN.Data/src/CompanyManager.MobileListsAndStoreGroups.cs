/*
 * Reads and writes company reference data for the mobile lists and for store groups. The district
 * lookup and the store-group insert and update go through SQLExecute; the district lookup and the
 * update pick their row with a PagingExtender filter rendered for PostgreSQL. The mobile list
 * methods query the `db` context with LINQ and project each row into a view-model or POCO whose ID
 * is set to 0. AddUpdateCompanyStoreGroup sends a group to the insert path when its store_group_id
 * is zero and to the update path otherwise, and the batch method calls it once per group. Every
 * public method catches exceptions, logs them through ErrorHandler.ErrorLog with a location string
 * and a detail value, and returns null, so callers must treat null as failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    using Binarytree.Data;
    using Binarytree.Data.Enums;
    using Binarytree.Data.Extenders;
    using Data.Data_Helpers;
    using POCOs.Company;
    using System.Data.SqlClient;
    using System.Data;
    using System.Data.Entity;
    using Data.EntityModels;
    using Mobile.Objects;
    using System.Linq.Expressions;
    using objects;
    using System.Data.Entity.Core.Objects;

    using System.Linq.Dynamic;
    using System.Web;


    public partial class CompanyManager
    {
        /// <summary>
        /// gets store district by district ID
        /// </summary>
        /// <param name="district_id">integer for district ID</param>
        /// <returns>CompanyStoreDistricts</returns>
        public CompanyStoreDistricts getCompanyStoreDistrictByID(int district_id)
        {
            try
            {
                // A single equality filter on district_id selects the row; page 0 with size 10 and
                // the preset totals of 1 are fixed values, since at most one district is expected.
                // The id is passed as a string, e.g. 12 becomes "12".
                PagingExtender paging = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                                 {
                                     new FilterNode("", "", "", "")
                                         {
                                             // The key must match the column name that GetExtender
                                             // turns into the query's filter.
                                             key = "district_id",
                                             mark = "equals",
                                             value = district_id.ToString()
                                         }
                                 },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>(),
                };
                CompanyStoreDistricts Info = null;
                using (var xSQL = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // With true as the second argument, the result is assigned directly to a
                    // single CompanyStoreDistricts. updateCompanyStoreGroup passes false and casts
                    // the result to a List instead.
                    Info = xSQL.Select<CompanyStoreDistricts>(paging.GetExtender<CompanyStoreDistricts>(dbType.POSTGRESQL), true);
                }
                return Info;
            }
            catch (Exception ex)
            {
                // The detail value logged is the requested district id, so a null return can be
                // traced back to the lookup that failed.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getStoreDistrictByID", district_id.ToString());
                return null;
            }
        }
        
        #region Mobile
        public List<CompanyInternalSupplierVM> Mobile_GetCompanyInternalSuppliers(int company_id)
        {
            try
            {
                // The inner join drops any supplier whose category id has no matching category
                // row. Unlike the category list, this query does not filter on active, so it can
                // return suppliers whose category is inactive and therefore absent from
                // Mobile_GetCompanyInternalSupplierCategories. The anonymous projection runs in
                // the database; ToList materializes it, and the second Select builds the
                // view-models in memory.
                List<CompanyInternalSupplierVM> model = (from o in db.company_internal_supplier
                           join cat in db.company_internal_supplier_category on o.company_internal_supplier_category_id equals cat.company_internal_supplier_category_id
                           where (o.company_id == company_id)
                           select new
                           {
                               ID = 0,
                               category = cat.description,
                               company_internal_supplier_id = o.company_internal_supplier_id,
                               category_id = o.company_internal_supplier_category_id,
                               company_id = o.company_id,
                               code = o.code,
                               name = o.name,
                               description = o.description,
                               comments = o.comments,
                               active = o.active,
                               uid = o.uid,
                               address = o.address,
                               postcode = o.postcode,
                               city_id = o.city_id,
                               country_id = o.country_id,
                               state_id = o.state_id
                           }).ToList().Select(o => new CompanyInternalSupplierVM()
                           {
                               ID = o.ID,
                               category = o.category,
                               company_internal_supplier_id = o.company_internal_supplier_id,
                               category_id = o.category_id,
                               company_id = o.company_id,
                               code = o.code,
                               name = o.name,
                               description = o.description,
                               comments = o.comments,
                               active = o.active,
                               uid = o.uid,
                               address = o.address,
                               postcode = o.postcode,
                               city_id = o.city_id,
                               country_id = o.country_id,
                               state_id = o.state_id
                           }).ToList();

                // Each supplier costs three more queries for its city, country and state names, so
                // 20 suppliers make 60 extra round trips. When a lookup finds no row, the name is
                // set to an empty string rather than left null.
                foreach (CompanyInternalSupplierVM item in model)
                {
                    sys_city city = (from c in db.sys_city where c.city_id == item.city_id select c).FirstOrDefault();
                    sys_country country = (from c in db.sys_country where c.country_id == item.country_id select c).FirstOrDefault();
                    sys_state state = (from c in db.sys_state where c.state_id == item.state_id select c).FirstOrDefault();
                    item.city = city != null ? city.city_description : string.Empty;
                    item.country = country != null ? country.country_description : string.Empty;
                    item.state = state != null ? state.state_description : string.Empty;
                }
                return model;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:Mobile_GetCompanyInternalSuppliers", company_id.ToString());
                return null;
            }
        }

        public List<CompanyInternalSupplierCategoryVM> Mobile_GetCompanyInternalSupplierCategories(int company_id)
        {
            try
            {
                // Only active categories of the company are returned. The projection runs inside
                // the query, and ID is always 0.
                return db.company_internal_supplier_category.Where(o => o.company_id == company_id && o.active == true).Select(o => new CompanyInternalSupplierCategoryVM
                {
                    company_internal_supplier_category_id = o.company_internal_supplier_category_id,
                    company_id = o.company_id,
                    code = o.code,
                    description = o.description,
                    comments = o.comments,
                    ID = 0
                }).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:Mobile_GetCompanyInternalSupplierCategories", company_id.ToString());
                return null;
            }
        }

        public List<CompanyTaxCategory> Mobile_GetCompanyTaxCategories(int company_id)
        {
            try
            {

                // There is no active filter here; inactive tax categories are included, and their
                // active flag is copied so the caller can filter them out.
                return db.company_tax_category.Where(o => o.company_id == company_id).Select(o => new CompanyTaxCategory
                {
                    percentage = o.percentage,
                    category_id = o.category_id,
                    company_id = o.company_id,
                    code = o.code,
                    description = o.description,
                    comments = o.comments,
                    active = o.active,
                    ID = 0
                }).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:Mobile_GetCompanyTaxCategories", company_id.ToString());
                return null;
            }
        }

        public List<CompanyVehicle> Mobile_GetCompanyVehicles(int company_id)
        {
            try
            {
                // As with tax categories, all of the company's vehicles are returned whatever
                // their active flag, and ID is always 0.
                return db.company_vehicle.Where(o => o.company_id == company_id).Select(o => new CompanyVehicle
                {
                    ID = 0,
                    vehicle_id = o.vehicle_id,
                    company_id = o.company_id,
                    code = o.code,
                    description = o.description,
                    engine_cubic_capacity = o.engine_cubic_capacity,
                    make = o.make,
                    model = o.model,
                    production_year = o.production_year,
                    registration_number = o.registration_number,
                    comments = o.comments,
                    active = o.active
                }).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:Mobile_GetCompanyVehicles", company_id.ToString());
                return null;
            }
        }
        #endregion
        #region Mass Updates handler
        /// <summary>
        /// A store_group_id of 0 marks a new group. Both helpers catch their own exceptions and
        /// return null, so a null here usually means the insert or update failed inside that
        /// helper.
        /// </summary>
        public CompanyStoreGroup AddUpdateCompanyStoreGroup(CompanyStoreGroup group_info, LoginInfo LoginUser)
        {
            try
            {
                if (group_info.store_group_id == 0)
                {
                    group_info = addCompanyStoreGroup(group_info, LoginUser);
                }
                else
                {
                    group_info = updateCompanyStoreGroup(group_info, LoginUser);
                }
                return group_info;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyStoreGroup", group_info.store_group_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Groups are handled one at a time in list order, and the result list has one entry per
        /// input at the same position. A group that failed shows up as null in that list, while the
        /// remaining groups are still saved. Only an exception outside the per-item call, such as a
        /// null Info list, makes the whole method return null.
        /// </summary>
        public List<CompanyStoreGroup> AddUpdateCompanyStoreGroups(List<CompanyStoreGroup> Info, LoginInfo LoginUser)
        {
            try
            {
                List<CompanyStoreGroup> returnInfo = new List<CompanyStoreGroup>();
                foreach (CompanyStoreGroup inf in Info)
                {
                    CompanyStoreGroup temp = AddUpdateCompanyStoreGroup(inf, LoginUser);
                    returnInfo.Add(temp);
                }
                return returnInfo;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyStoreGroups", LoginUser.person_id.ToString());
                return null;
            }
        }
        public CompanyStoreGroup addCompanyStoreGroup(CompanyStoreGroup group_info, LoginInfo LoginUser)
        {
            try 
            {
                // A fresh object is filled rather than inserting the caller's object. Only the
                // code, description and comment come from the caller; company_id is always the
                // logged-in user's company.
                CompanyStoreGroup company_store_group_info = new CompanyStoreGroup();
                using (var xSQL = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    company_store_group_info.company_id = LoginUser.company;
                    company_store_group_info.group_code = group_info.group_code;
                    company_store_group_info.description = group_info.description;
                    company_store_group_info.comment = group_info.comment;
                    company_store_group_info.create_user = LoginUser.person_id;
                    // The create and last-update stamps both use DateTime.Now, which is local
                    // server time, and both are set to the same user.
                    company_store_group_info.create_datetime = DateTime.Now;
                    company_store_group_info.last_user = LoginUser.person_id;
                    company_store_group_info.last_updatetime = DateTime.Now;
                    xSQL.Insert(company_store_group_info);
                    // Copying the id from the inserted object onto the caller's object is how the
                    // caller gets the new group's key back; the other fields in the returned
                    // object are the caller's own.
                    group_info.store_group_id = company_store_group_info.store_group_id;
                    return group_info;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyStoreGroup:addGroup", LoginUser.username);
                return null;
            }
        }
        public CompanyStoreGroup updateCompanyStoreGroup(CompanyStoreGroup group_info, LoginInfo LoginUser)
        {
            try
            {
                // The filter selects the group by store_group_id alone; the company check happens
                // in memory after the select.
                PagingExtender paging = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                                 {
                                     new FilterNode("", "", "", "")
                                         {
                                             // This key must match the store group id column name
                                             // used by GetExtender.
                                             key = "store_group_id",
                                             mark = "equals",
                                             value = group_info.store_group_id.ToString()
                                         }
                                 },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>(),
                };
                using (var xSQL = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Rows belonging to another company are discarded here. For example, if group
                    // 42 belongs to company 7 and the user's company is 3, the list is empty,
                    // company_store_group[0] throws, and the catch returns null.
                    List<CompanyStoreGroup> company_store_group = ((List<CompanyStoreGroup>)xSQL.Select<CompanyStoreGroup>(paging.GetExtender<CompanyStoreGroup>(dbType.POSTGRESQL), false))
                        .Where(g => g.company_id == LoginUser.company).ToList();
                    // Only the first matching row is changed. Its create_user and create_datetime
                    // keep the values read from the database, so the original creation stamps
                    // survive the update.
                    company_store_group[0].group_code = group_info.group_code;
                    company_store_group[0].company_id = LoginUser.company;
                    company_store_group[0].description = group_info.description;
                    company_store_group[0].comment = group_info.comment;
                    company_store_group[0].last_user = LoginUser.person_id;
                    company_store_group[0].last_updatetime = DateTime.Now;
                    xSQL.Update(company_store_group[0]);
                    // The caller's object is returned, not the reloaded row, so it does not carry
                    // the stored creation or update stamps.
                    return group_info;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:updateGroup", group_info.store_group_id.ToString());
                return null;
            }
        }
        #endregion
    }
}
