/*
 * Builds lookup lists of expense reference data as Generic_ListItem records holding an id, a code
 * and a description. Base types are shared and localized: an active type is kept if it has a
 * translation in the requested language or in "en", and its text comes from the requested language
 * first, then English. Categories, the three item group tables and item types are filtered by the
 * login user's company and their active flag. Every method catches any exception, logs its message
 * under a location tag and returns null instead of a list, so callers must check for null.
 */
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.Web;
using System.Linq;
using System.Linq.Expressions;
using System.Data.SqlClient;
using System.Data;
using SELMELIN.Data.EntityModels;
using System.Data.Objects.SqlClient;
using System.Data.Entity;
using BarcodeLib;
using System.Drawing.Imaging;
using System.Net.Mail;
using System.Data.Entity.SqlServer;

using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public partial class listManager
    {

        #region Expenses

        public List<Generic_ListItem> ExpenseItemBaseTypes(string language)
        {
            try
            {
                // The group join collects all translation rows for each type. The where clause
                // drops types that have neither a requested-language nor an English translation,
                // and it compares languages case-insensitively through ToLower on both sides.
                var data = from o in db.sys_expense_item_base_type
                           join t in db.sys_expense_item_base_type_translation on o.type_id equals t.type_id into gtr
                           where o.active == true &&
                                 (gtr.Select(t => t.language.ToLower()).Contains(language.ToLower()) || gtr.Select(t => t.language.ToLower()).Contains("en"))
                           select new
                           {
                               id = o.type_id,
                               origcode = o.code,
                               origtitle = o.description,
                               trans = gtr
                           };

                List<Generic_ListItem> EnumData = new List<Generic_ListItem>();

                // ToList runs the query once. The per-type fallback below then works in memory on
                // each type's translation group.
                foreach (var item in data.ToList())
                {
                    var rec = new Generic_ListItem();
                    rec.id = item.id;

                    rec.code = item.trans.Where(o => o.language.ToLower() == language.ToLower()).Select(o => o.code).FirstOrDefault();
                    if (rec.code == null)
                    {
                        rec.code = item.trans.Where(o => o.language.ToLower() == "en").Select(o => o.code).FirstOrDefault();
                    }
                    // The description falls back on its own, separately from the code. A single
                    // item can therefore get a German code and an English description. If neither
                    // lookup finds a value, the field stays null.
                    rec.description = item.trans.Where(o => o.language.ToLower() == language.ToLower()).Select(o => o.description).FirstOrDefault();
                    if (rec.description == null)
                    {
                        rec.description = item.trans.Where(o => o.language.ToLower() == "en").Select(o => o.description).FirstOrDefault();
                    }

                    EnumData.Add(rec);
                }


                return EnumData;

            }
            catch (Exception ex)
            {
                // The second argument names the failing method so the log entry can be traced to
                // it. The third argument is passed empty.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ExpenseItemBaseTypes", "");
                // Null, not an empty list, is how a failure is reported. An empty list means the
                // query ran and nothing matched.
                return null;
            }
        }

        public List<Generic_ListItem> ExpenseCategories(LoginInfo loginUser)
        {
            try
            {
                // Only rows of the user's company that are still active are returned, ordered by
                // id. The second ToList just copies the already materialized list.
                var data = db.expense_category.Where(o => o.company_id == loginUser.company && o.active == true).Select(o => new Generic_ListItem
                {
                    id = o.category_id,
                    code = o.code,
                    description = o.description
                }).OrderBy(f => f.id).ToList().ToList();

                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ExpenseCategories", "");
                return null;
            }
        }


        /// <summary>
        /// Same company and active filter and id ordering as the categories, read from the group A
        /// table.
        /// </summary>
        public List<Generic_ListItem> ExpenseItemGroupsA(LoginInfo loginUser)
        {
            try
            {
                var data = db.expense_item_group_a.Where(o => o.company_id == loginUser.company && o.active == true).Select(o => new Generic_ListItem
                {
                    id = o.group_id,
                    code = o.code,
                    description = o.description
                }).OrderBy(f => f.id).ToList().ToList();

                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ExpenseItemGroupsA", "");
                return null;
            }
        }


        /// <summary>
        /// Identical logic applied to the group B table.
        /// </summary>
        public List<Generic_ListItem> ExpenseItemGroupsB(LoginInfo loginUser)
        {
            try
            {
                var data = db.expense_item_group_b.Where(o => o.company_id == loginUser.company && o.active == true).Select(o => new Generic_ListItem
                {
                    id = o.group_id,
                    code = o.code,
                    description = o.description
                }).OrderBy(f => f.id).ToList().ToList();

                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ExpenseItemGroupsB", "");
                return null;
            }
        }


        /// <summary>
        /// Identical logic applied to the group C table.
        /// </summary>
        public List<Generic_ListItem> ExpenseItemGroupsC(LoginInfo loginUser)
        {
            try
            {
                var data = db.expense_item_group_c.Where(o => o.company_id == loginUser.company && o.active == true).Select(o => new Generic_ListItem
                {
                    id = o.group_id,
                    code = o.code,
                    description = o.description
                }).OrderBy(f => f.id).ToList().ToList();

                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ExpenseItemGroupsC", "");
                return null;
            }
        }


        public List<Generic_ListItem> ExpenseItemTypes(LoginInfo loginUser)
        {
            try
            {
                // Unlike the other company lists, item types are ordered by code rather than by
                // id.
                var data = db.expense_item_type.Where(o => o.company_id == loginUser.company && o.active == true).Select(o => new Generic_ListItem
                {
                    id = o.type_id,
                    code = o.code,
                    description = o.description
                }).OrderBy(f => f.code).ToList().ToList();

                return data;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ExpenseItemTypes", "");
                return null;
            }
        }
        #endregion
    }
}
