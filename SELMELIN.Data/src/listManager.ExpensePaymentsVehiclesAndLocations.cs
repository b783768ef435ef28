/*
 * Builds the lists of Generic_ListItem for expense item types, payment base types, payment types,
 * voucher types, vehicles and locations, mostly by querying db. Most queries keep only active rows
 * of the login user's company. Item types are also narrowed by the person's expense role. Payment
 * base types resolve each name from a translation table with an English fallback. Every method
 * catches any exception, logs its message under a method tag through ErrorHandler.ErrorLog and
 * returns null, so callers must handle null as well as an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.Data.Entity;
using System.Data.Entity;


namespace SELMELIN.Data
{
    /// <summary>
    /// list manager
    /// </summary>
    public partial class listManager
    {
        #region expense real lists
        //dictionaries


        /// <summary>
        /// List of expense item types for specific person role
        /// </summary>
        /// <param name="loginUser">user login info</param>
        /// <returns></returns>
        public List<Generic_ListItem> PersonExpenseItemTypes(LoginInfo loginUser)
        {
            // FirstOrDefault takes one role row for this company and person; with several rows,
            // which one is used is not fixed, since no ordering is applied.
            try
            {
                // find out person role
                var prole = db.expense_roles_people.Where(o => o.company_id == loginUser.company && o.person_id == loginUser.person_id).FirstOrDefault();
                // Starts empty so that a person with no role row still gets a list holding only
                // the blank entry added below.
                List<Generic_ListItem> list = new List<Generic_ListItem>();
                if (prole != null)
                {
                    // Joins item types to role assignments on both type id and company id, so a
                    // role row from another company cannot match. It then keeps the active types
                    // of the user's company for the found role, sorted by code.
                    list = db.expense_item_type.Join(db.expense_role_item_type, o => new { type = o.type_id, company = o.company_id }, rol => new { type = rol.type_id, company = rol.company_id }, (o, rol) => new { o = o, rol = rol }).Where(h => h.rol.role_id == prole.role_id && h.o.company_id == loginUser.company && h.o.active == true).Select(h => new Generic_ListItem
                    {
                        id = h.o.type_id,
                        code = h.o.code,
                        description = h.o.description,
                    }).OrderBy(f => f.code).ToList();
                }
                // Adds a placeholder with id 0 and a single-space description at the front, so the
                // list is never empty. For example, a role allowed types B and A yields [blank, A,
                // B].
                Generic_ListItem item = new Generic_ListItem();
                item.id = 0;
                item.code = "";
                item.description = " ";
                list.Insert(0, item);
                return list.ToList<Generic_ListItem>();
            }
            catch (System.Exception ex)
            {
                // The caller receives null instead of a list, not even the blank entry.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:PersonExpenseItemTypes", "");
                return null;
            }


        }

        /// <summary>
        /// List of active expense payment base types
        /// </summary>
        /// <returns></returns>
        public List<Generic_ListItem> ExpensePaymentBaseTypes(string language)
        {
            try
            {
                // GroupJoin pairs each base type with all of its translation rows. The Where keeps
                // only active types that have a row in the requested language or in "en",
                // comparing both in lower case. A type with neither translation is dropped rather
                // than shown with its untranslated code.
                var list2 = db.sys_expense_payment_base_type.GroupJoin(db.sys_expense_payment_base_type_translation, o => o.payment_type_id, t => t.type_id,
                (o, gtr) => new { o = o, gtr = gtr }).Where(h => h.o.active == true && (h.gtr.Select(t => t.language.ToLower()).Contains(language.ToLower())
                || h.gtr.Select(t => t.language.ToLower()).Contains("en"))).Select(h => new
                {
                    id = h.o.payment_type_id,
                    origcode = h.o.code,
                    origtitle = h.o.description,
                    trans = h.gtr
                }).ToList();
                // No OrderBy is applied, so the order is whatever the query returns.
                List<Generic_ListItem> list = new List<Generic_ListItem>();
                foreach (var item in list2)
                {
                    Generic_ListItem titem = new Generic_ListItem();
                    titem.id = item.id;
                    // Code and description each fall back to "en" separately. If the
                    // requested-language row has a null code, the code comes from English while
                    // the description may still come from the requested language.
                    titem.code = item.trans.Where(o => o.language.ToLower() == language.ToLower()).Select(o => o.code).FirstOrDefault();
                    if (titem.code == null) { titem.code = item.trans.Where(o => o.language.ToLower() == "en").Select(o => o.code).FirstOrDefault(); }
                    titem.description = item.trans.Where(o => o.language.ToLower() == language.ToLower()).Select(o => o.description).FirstOrDefault();
                    if (titem.description == null) { titem.description = item.trans.Where(o => o.language.ToLower() == "en").Select(o => o.description).FirstOrDefault(); }
                    list.Add(titem);
                }
                // An empty list is returned when no active type has a usable translation.
                return list;
            }
            catch (System.Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ExpensePaymentBaseTypes", "");
                return null;
            }
        }

        /// <summary>
        /// List of company payment types
        /// </summary>
        /// <param name="loginUser"></param>
        /// <returns></returns>
        public List<Generic_ListItem> ExpensePaymentTypes(LoginInfo loginUser)
        {
            try
            {
                // Sorted by id rather than code, unlike item types, and no blank entry is added.
                List<Generic_ListItem> list = db.expense_payment_type.Where(o => o.company_id == loginUser.company && o.active == true).Select(o => new Generic_ListItem
                    {
                        id = o.type_id,
                        code = o.code,
                        description = o.description,
                    }).OrderBy(f => f.id).ToList().ToList();
                return list;
            }
            catch (System.Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ExpensePaymentTypes", "");
                return null;
            }
        }


        #region expense utility lists

        /// <summary>
        /// List of expense voucher types
        /// </summary>
        /// <returns></returns>
        public List<Generic_ListItem> ExpenseVoucherTypes(LoginInfo loginUser, SELMELIN.Utilities.Translation.ITranslator translator)
        {
            try
            {
                List<Generic_ListItem> list = new List<Generic_ListItem>();
                // The ids 1 and 2 and the codes are fixed in the code. Only the descriptions come
                // from the translator at call time, so any failure in the translator ends in the
                // null return.
                list.Add(new Generic_ListItem { id = 1, code = "receipt", description = translator.Translate("RetailReceipt") });
                list.Add(new Generic_ListItem { id = 2, code = "invoice", description = translator.Translate("Invoice") });

                return list.ToList<Generic_ListItem>();
            }
            catch (System.Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ExpenseVoucherTypes", "");
                return null;
            }
        }
        #endregion
        #endregion

        #region Utility managements

        /// <summary>
        /// list of company vehicles
        /// </summary> 
        /// <returns></returns>
        public List<Generic_ListItem> CompanyVehicles(LoginInfo loginUser)
        {
            try
            {
                // Same pattern as payment types: the active vehicles of the user's company,
                // ordered by id, with no placeholder.
                List<Generic_ListItem> list = db.company_vehicle.Where(o => o.company_id == loginUser.company && o.active == true).Select(o => new Generic_ListItem
                {
                    id = o.vehicle_id,
                    code = o.code,
                    description = o.description,
                }).OrderBy(f => f.id).ToList<Generic_ListItem>().ToList();
                return list;
            }
            catch (System.Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyVehicles", "");
                return null;
            }

        }

        /// <summary>
        /// list of company locations
        /// </summary> 
        /// <returns></returns>
        public List<Generic_ListItem> CompanyLocations(LoginInfo loginUser)
        {
            try
            {
                // Same pattern for active company locations, ordered by id. An empty list means
                // the company has none active, while null means the query failed.
                List<Generic_ListItem> list = db.company_location.Where(o => o.company_id == loginUser.company && o.active == true).Select(o => new Generic_ListItem
                {
                    id = o.location_id,
                    code = o.code,
                    description = o.description,
                }).OrderBy(f => f.id).ToList<Generic_ListItem>().ToList();
                return list;
            }
            catch (System.Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyLocations", "");
                return null;
            }

        }

        #endregion
    }
}
