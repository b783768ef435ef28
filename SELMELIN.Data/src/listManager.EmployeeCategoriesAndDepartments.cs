/*
 * Builds lookup lists for dropdowns and item lists: translated permission types, active
 * price-limit actions, employee categories, company tags and company departments. Permission types
 * and price-limit actions are queried with LINQ over the class's db member. The other methods open
 * a SQLExecute connection per call from ConnectionHelpers.GetConnectionInfo() and dispose it
 * before returning. Every method catches any exception, logs its message with a method tag and the
 * inputs through ErrorHandler.ErrorLog, and returns null. Callers must therefore tell null
 * (failure) apart from an empty list.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class listManager
    {


        /// <summary>
        /// Company_ID is used only in the error log text; the query itself is not filtered by
        /// company.
        /// </summary>
        public List<Generic_DropdownList> GetPermissionsDropdown(string lang, int Company_ID)
        {
            try
            {
                // The group join gives each permission type all of its translations as gtr. The
                // where clause keeps a type only if one of those translations is in lang or in
                // "en", comparing case-insensitively.
                var genericList = (from o in db.sys_permission_type
                                   join gt in db.sys_permission_type_translation on o.permission_id equals gt.permission_id into gtr
                                   where (gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower()) || gtr.Select(t => t.language.ToLower()).Contains("en"))
                                   select new
                                   {
                                       id = o.permission_id,
                                       origcode = o.permission_code,
                                       origtitle = o.permission_description,
                                       trans = gtr,
                                       custom_id = o.pcode,
                                       custom_int_id = o.pcode
                                   }).ToList();

                List<Generic_DropdownList> lstGenericList = new List<Generic_DropdownList>();

                foreach (var item in genericList)
                {
                    Generic_DropdownList pGenericList = new Generic_DropdownList();
                    // The value is pcode, not permission_id, so callers receive pcode values.
                    pGenericList.value = item.custom_int_id;
                    // Text comes only from the translation whose language equals lang ignoring
                    // case, so "DE" matches "de". A type kept only because it has an "en"
                    // translation gets null text here.
                    pGenericList.text = item.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.name).FirstOrDefault();
                    lstGenericList.Add(pGenericList);
                }

                return lstGenericList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetPermissionsDropdown", "lang: " + lang + " |Company_ID: " + Company_ID);
                return null;
            }
        }


        public List<Generic_ListItem> ExpenseTypePriceLimitActions(LoginInfo loginUser, string language)
        {
            try
            {
                // This is an inner join, so an action appears once per matching translation and
                // only if it is active. Unlike GetPermissionsDropdown, the language is compared
                // exactly, without lowercasing and with no "en" fallback.
                var gList = (from o in db.sys_price_limit_action
                             join tr in db.sys_price_limit_action_translation on o.action_id equals tr.action_id 
                             where (o.active==true) && (tr.language==language)
                             select new
                             {
                                 Id = o.action_id,
                                 Code = o.code,
                                 Description = tr.action_description
                             }).ToList();

                // The projection runs in memory, and items are sorted by id ascending after it.
                return gList.Select(o => new Generic_ListItem { id = o.Id, code = o.Code, description = o.Description }).ToList().OrderBy(f => f.id).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ExpenseTypePriceLimitActions", "");
                return null;
            }
        }

        public List<Generic_ListItem> EmployeeCategories()
        {
            try
            {
                List<CompanyEmployeeCategory> lstCategories = new List<CompanyEmployeeCategory>();

                // This local db hides the class's db member inside the using block; the connection
                // is disposed once Select returns.
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    lstCategories = db.Select<CompanyEmployeeCategory>();
                }

                // Items are sorted by person_category_id ascending.
                return lstCategories.Select(o => new Generic_ListItem { id = o.person_category_id, code = o.code, description = o.description }).ToList().OrderBy(f => f.id).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:EmployeeCategories", "");
                return null;
            }
        }


        public List<Generic_DropdownList> EmployeeCategoriesGenericList()
        {
            try
            {
                List<CompanyEmployeeCategory> lstCategories = new List<CompanyEmployeeCategory>();

                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    lstCategories = db.Select<CompanyEmployeeCategory>();
                }

                // Same source as EmployeeCategories, but each item holds only the id and the
                // description, sorted by value.
                return lstCategories.Select(o => new Generic_DropdownList { value = o.person_category_id, text = o.description }).ToList().OrderBy(f => f.value).ToList();
            }
            catch (Exception ex)
            {
                // Errors are logged under the EmployeeCategories tag, so log searches for this
                // method must use that tag.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:EmployeeCategories", "");
                return null;
            }
        }

        /// <summary>
        /// Lite weight method to retrieve list of company attributes for search page.
        /// </summary>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public List<Generic_DropdownList> EmployeeAttributesGenericList(int companyID)
        {
            try
            {
                List<Generic_DropdownList> listAttributes = new List<Generic_DropdownList>();
                // The extender carries one equals filter on company_id, with the value passed as
                // text, for example 42 becomes "42". The sort and quick-filter lists are empty,
                // and the paging fields are fixed values.
                PagingExtender PagingExtender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() } },
                    sort = new List<SortNode>(), 
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Each CompanyTag row becomes a value/text pair from tag_id and description,
                    // kept in the order Select returns them.
                    foreach (CompanyTag obj in db.Select<CompanyTag>(PagingExtender.GetExtender<CompanyTag>()))
                    {
                        Generic_DropdownList temp = new Generic_DropdownList();
                        temp.value = obj.tag_id;
                        temp.text = obj.description;
                        listAttributes.Add(temp);
                    }
                }

                return listAttributes.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:EmployeeAttributesGenericList", "Company ID: " + companyID);
                return null;
            }
        }

        public List<Generic_DropdownList> SearchCompanyDepartments(int companyID)
        {
            try
            {
                // companyID is an int, so only its digits and sign are formatted into the SQL. The
                // id and description columns are aliased as value and text to match the properties
                // of Generic_DropdownList. Deleted departments are excluded, and rows are ordered
                // by code, not by id.
                string query = string.Format(@"select id as value,description as text from company_department where is_deleted=false AND company_id={0} ORDER BY code ASC;", companyID);

                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Returning inside the using block still disposes sql after the query
                    // completes.
                    return sql.Query<Generic_DropdownList>(query);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged under the SearchEngine tag rather than the listManager tag.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyDepartments", "companyID: " + companyID);
                return null;
            }
        }

    }
}
