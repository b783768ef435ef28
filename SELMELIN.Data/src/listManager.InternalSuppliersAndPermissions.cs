/*
 * Builds lookup lists of Generic_ListItem from the shared db context: a company's internal
 * suppliers, its internal supplier categories, and permission types with a description in the
 * requested language. Each method filters by company id or language and maps rows to id, code and
 * description items. Most methods catch any exception, log its message through ErrorHandler and
 * return null. InternalSupplierCategories has no try/catch, so its errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using Dapper;
using System.Data;
using System.Linq.Dynamic;
using System.Linq.Expressions;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        //company internal suppliers
        public List<SELMELIN.POCOs.Generic_ListItem> CompanyInternalSuppliers(LoginInfo loginUser)
        {
            try
            {
                // Limits the list to the logged-in user's company. If that company has no
                // suppliers, the result is an empty list, not null.
                var CIS = db.company_internal_supplier
                                .Where(o => o.company_id == loginUser.company)
                                .Select(o => new SELMELIN.POCOs.Generic_ListItem
                                {
                                    id = o.company_internal_supplier_id,
                                    code = o.code,
                                    description = o.description
                                }).ToList();

                return CIS;
            }
            catch (Exception ex)
            {
                // Only the message is logged. The null return lets callers tell a failure apart
                // from an empty list.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyInternalSuppliers", "");
                return null;
            }
        }

        //company internal supplier categories
        public List<SELMELIN.POCOs.Generic_ListItem> CompanyInternalSupplierCategories(int Company_ID)
        {
            try
            {
                // Rows are first read into an anonymous type and loaded with ToList, then mapped
                // in memory to Generic_ListItem. For the same company id, the result matches
                // InternalSupplierCategories.
                var CISC = db.company_internal_supplier_category
                                .Where(o => o.company_id == Company_ID)
                                .Select(o => new
                                {
                                    description = o.description,
                                    id = o.company_internal_supplier_category_id,
                                    code = o.code
                                }).ToList()
                                .Select(x => new SELMELIN.POCOs.Generic_ListItem
                                {
                                    description = x.description,
                                    id = x.id,
                                    code = x.code
                                }).ToList();

                return CISC;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyInternalSupplierCategories", "");
                return null;
            }
        }

        //Internal Supplier Categories
        public List<SELMELIN.POCOs.Generic_ListItem> InternalSupplierCategories(int compID)
        {
            // Runs the same query as CompanyInternalSupplierCategories but without exception
            // handling, so database errors propagate to the caller.
            var categories = db.company_internal_supplier_category.Where(ct => ct.company_id == compID).Select(ct => new SELMELIN.POCOs.Generic_ListItem
            {
                id = ct.company_internal_supplier_category_id,
                code = ct.code,
                description = ct.description
            }).ToList();

            return categories;
        }

        //List of available Permissions stores in database 
        public List<SELMELIN.POCOs.Generic_ListItem> GetPermissionsList(string lang)
        {
            
            try
            {

                // GroupJoin pairs each permission type with all of its translations. The Where
                // then keeps only the types that have a translation in lang or in "en", compared
                // without regard to case, so types with neither are left out.
                var perms = db.sys_permission_type
                 .GroupJoin(db.sys_permission_type_translation,
                            o => o.permission_id,
                            t => t.permission_id,
                    (o, gtr) => new { o, gtr })
                    .Where(h => h.gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower()) ||
                                 h.gtr.Select(t => t.language.ToLower()).Contains("en"))
                .Select(h => new
                {
                    id = h.o.permission_id,
                    origcode = h.o.permission_code,
                    origtitle = h.o.permission_description,
                    trans = h.gtr,
                    custom_id = h.o.pcode,
                    custom_int_id = h.o.pcode
                })
                .ToList();


               
                List<SELMELIN.POCOs.Generic_ListItem> pp = new List<SELMELIN.POCOs.Generic_ListItem>();
                foreach (var item in perms)
                {
                    var newitem = new SELMELIN.POCOs.Generic_ListItem();
                    newitem.id = item.id;
                    // Code is set to an empty string, not to the permission code.
                    newitem.code = "";
                    // Both custom fields come from the same pcode value: customid holds its string
                    // form and custom_int_id holds the value itself.
                    newitem.customid = item.custom_id.ToString();
                    newitem.custom_int_id = item.custom_int_id;
                    // Takes the first translation whose language equals lang, ignoring case. For
                    // example, lang "DE" with translations "de" and "en" gives the "de" name.
                    newitem.description = item.trans.Where(o => o.language.ToLower() == (lang != null ? lang.ToLower() : null)).Select(o => o.name).FirstOrDefault();

                    // Falls back to the English name when the requested language has none. The
                    // query filter ensures such a translation row exists, although its name may
                    // still be null.
                    if (newitem.description == null)
                    {
                        //try again with english
                        newitem.description = item.trans.Where(o => o.language.ToLower() == "en").Select(o => o.name).FirstOrDefault();
                    }

                    pp.Add(newitem);
                }
                return pp;

            }
            catch (Exception ex)
            {
                // Logs the failure under this method's tag and returns null instead of a partial
                // list.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetPermissionsList", "");
                return null;
            }
            
        }
    }
}
