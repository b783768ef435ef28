/*
 * Maintains per-company lookup records for expense claims: item types, payment types, the links
 * that grant item types to a role, and custom item groups A to C. It also has a helper that sizes
 * spreadsheet columns to their content. Each write path follows one pattern: an AddUpdate method
 * sends id 0 to an add method and any other id to an update method, and a plural variant runs that
 * single call over a list. The add and update methods here take company and user from the
 * LoginInfo argument, while the two delete-by-type methods read the company from CurrentProfile
 * instead. Every method except the column sizer catches its own exceptions, logs them through
 * ErrorHandler and returns null, false, 0 or a sentinel rather than throwing.
 */
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using C1.C1Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Dynamic;
using System.Web;
using System.Web.UI;
using System.Xml.Linq;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        /// <summary>
        /// Sets each column's width to its widest rendered value, reading only from start_row down,
        /// so rows above start_row never affect the width. Text is measured with each cell's own
        /// format and font, plus two extra characters of padding.
        /// </summary>
        private void AutoSizeColumns(XLSheet sheet, int start_row)
        {
            // create graphics object to measure text
            using (var gr = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                // Columns are handled one at a time, and each scans every row from start_row to
                // the last row of the sheet.
                for (int nCol = 0; nCol < sheet.Columns.Count; nCol++)
                {
                    // -1 marks a column that has no non-null value at or below start_row; such a
                    // column keeps its existing width.
                    int widthMax = -1;

                    // measure all values in the column,
                    // set column width to width of widest value
                    for (int nRow = start_row; nRow < sheet.Rows.Count; nRow++)
                    {
                        // get value
                        object val = sheet[nRow, nCol].Value;
                        // Null cells are skipped, so an empty cell can never widen a column.
                        if (val != null)
                        {
                            // format value to string:
                            string s = val.ToString();
                            XLStyle style = sheet[nRow, nCol].Style;
                            // Values that implement IFormattable, such as numbers and dates, are
                            // formatted with the cell's Excel format converted to a .NET format
                            // string in the current culture, so the measured text follows the
                            // cell's display format. Other values, and cells without a format,
                            // fall back to plain ToString.
                            if (style != null && style.Format.Length > 0 && val is IFormattable)
                            {
                                string fmt = XLStyle.FormatXLToDotNet(style.Format);
                                s = ((IFormattable)val).ToString(fmt, System.Globalization.CultureInfo.CurrentCulture);
                            }

                            // get font
                            System.Drawing.Font font = sheet.Book.DefaultFont;
                            // A cell style without its own font falls back to the workbook's
                            // default font.
                            if (style != null && style.Font != null)
                                font = style.Font;

                            // measure the string, update column width:
                            var size = System.Drawing.Size.Ceiling(gr.MeasureString(s + "XX", font));
                            if (size.Width > widthMax)
                                widthMax = size.Width;
                        }
                    }

                    // set column width
                    if (widthMax > -1)
                        sheet.Columns[nCol].Width = C1XLBook.PixelsToTwips(widthMax);
                }
            }
        }

        /// <summary>
        /// A null result can come from this catch or from the add or update helper, because both
        /// helpers log and return null on their own errors.
        /// </summary>
        public expense_item_type AddUpdateExpenseItemType(expense_item_type expItemType, LoginInfo LoginUser)
        {
            try
            {
                // type_id 0 marks a record not yet saved. The database assigns the real id when
                // addExpenseItemType saves the new row.
                if (expItemType.type_id == 0)
                {
                    expItemType = addExpenseItemType(expItemType, LoginUser);
                }
                else
                {
                    expItemType = updateExpenseItemType(expItemType, LoginUser);
                }
                return expItemType;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateExpenseItemType", expItemType.type_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns one entry per input item in the same order, with null for any item that failed.
        /// Each item is saved by its own SaveChanges, so items before a failure stay saved. A null
        /// list throws inside the foreach, which is logged here and turned into a null result.
        /// </summary>
        public List<expense_item_type> AddUpdateExpenseItemTypes(List<expense_item_type> items, LoginInfo LoginUser)
        {
            try
            {
                List<expense_item_type> returnItems = new List<expense_item_type>();
                foreach (expense_item_type item in items)
                {
                    var newObjItem = AddUpdateExpenseItemType(item, LoginUser);
                    returnItems.Add(newObjItem);
                }
                return returnItems;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateExpenseItemTypes", LoginUser.person_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Builds a fresh entity rather than attaching the caller's object, so only the listed
        /// fields are copied. SaveChanges fills in the database-generated type_id on the returned
        /// entity. The creator and last editor come from LoginUser, and can_delete starts true so
        /// deleteExpenseItemType can later remove the row.
        /// </summary>
        public expense_item_type addExpenseItemType(expense_item_type expItemType, LoginInfo LoginUser)
        {
            try
            {
                expense_item_type item = new expense_item_type();
                item.code = expItemType.code;
                item.description = expItemType.description;
                item.comments = expItemType.comments;
                // company_id is taken from LoginUser and never from the input, so whatever company
                // the input carries is ignored.
                item.company_id = LoginUser.company;
                item.base_type_id = expItemType.base_type_id;
                item.active = expItemType.active;
                item.is_away = expItemType.is_away;
                item.payment_type_id = expItemType.payment_type_id;
                item.tax_category_id = expItemType.tax_category_id;
                item.price_limit = expItemType.price_limit;
                item.price_daily_limit = expItemType.price_daily_limit;
                item.price_limit_action = expItemType.price_limit_action;
                item.price_month_limit = expItemType.price_month_limit;
                item.month_limit_action = expItemType.month_limit_action;
                item.create_user = LoginUser.person_id;
                item.create_date = System.DateTime.Now;
                item.create_time = System.DateTime.Now.TimeOfDay;
                item.last_user = LoginUser.person_id;
                item.last_update = System.DateTime.Now;
                item.last_time = System.DateTime.Now.TimeOfDay;
                item.can_delete = true;
                item.company_internal_supplier_category_id = expItemType.company_internal_supplier_category_id;
                db.expense_item_type.Add(item);
                db.SaveChanges();
                return item;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:addExpenseItemType", LoginUser.username);
                return null;
            }
        }
        /// <summary>
        /// Returns 0 when no row with this type_id exists in the current profile's company or when
        /// an error was logged, -1 when the row has can_delete false, and 1 after removing it. The
        /// company comes from CurrentProfile.LoginUser, so the lookup depends on that profile being
        /// populated.
        /// </summary>
        public int deleteExpenseItemType(expense_item_type expItemType)
        {
            try
            {
                // Matching on company as well as type_id means an id that belongs to another
                // company is reported as not found (0).
                var DBItem = db.expense_item_type.Where(o => o.type_id == expItemType.type_id && o.company_id == CurrentProfile.LoginUser.company).FirstOrDefault();
                if (DBItem == null)
                {
                    return 0;
                }
                // A row flagged can_delete false is left in place and reported as -1, so callers
                // can tell a protected row from a missing one.
                if (!DBItem.can_delete)
                {
                    return -1;
                }
                if (DBItem != null)
                {
                    db.expense_item_type.Remove(DBItem);
                    db.SaveChanges();
                }
                return 1;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:deleteExpenseItemType", expItemType.type_id.ToString());
                return 0;
            }
        }
        /// <summary>
        /// Looks the row up by type_id within LoginUser's company. If none matches, DBItem is null,
        /// the first assignment throws, and the catch returns null. create_user, create_date and
        /// can_delete are not touched, so only the last_* fields record the edit.
        /// </summary>
        public expense_item_type updateExpenseItemType(expense_item_type expItemType, LoginInfo LoginUser)
        {
            try
            {
                var DBItem = db.expense_item_type.Where(o => o.type_id == expItemType.type_id && o.company_id == LoginUser.company).FirstOrDefault();
                DBItem.code = expItemType.code;
                DBItem.description = expItemType.description;
                DBItem.comments = expItemType.comments;
                // company_id is rewritten with the same value the lookup matched, so the row stays
                // in its company.
                DBItem.company_id = LoginUser.company;
                DBItem.base_type_id = expItemType.base_type_id;
                DBItem.active = expItemType.active;
                DBItem.is_away = expItemType.is_away;
                DBItem.payment_type_id = expItemType.payment_type_id;
                DBItem.tax_category_id = expItemType.tax_category_id;
                DBItem.price_limit = expItemType.price_limit;
                DBItem.price_daily_limit = expItemType.price_daily_limit;
                DBItem.price_limit_action = expItemType.price_limit_action;
                DBItem.price_month_limit = expItemType.price_month_limit;
                DBItem.month_limit_action = expItemType.month_limit_action;
                DBItem.last_user = LoginUser.person_id;
                DBItem.last_update = System.DateTime.Now;
                DBItem.last_time = System.DateTime.Now.TimeOfDay;
                DBItem.company_internal_supplier_category_id = expItemType.company_internal_supplier_category_id;
                db.SaveChanges();
                return DBItem;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:updateProduct", expItemType.type_id.ToString());
                return null;
            }
        }
        
        // Details - SEARCHING/PAGING
        public object SearchUnusedCompanyRoleExpenseTypes(int roleID, string query, LoginInfo LoginUser, PagingQuery Paging)
        {
            var CompanyID = LoginUser.company;
            try
            {
                // This query runs in the database and keeps the company's item types that have no
                // expense_role_item_type link for roleID. ToList then loads all of them into
                // memory before text filtering and paging.
                var items = (from o in db.expense_item_type
                            where o.company_id == CompanyID &&
                                !db.expense_role_item_type.Any(t => t.type_id == o.type_id && t.company_id == o.company_id && t.role_id == roleID)
                            select o).ToList();

                // A null or empty query skips text filtering. Otherwise the matching runs in
                // memory on the loaded list, so String.Contains is a case-sensitive ordinal match,
                // and a row with null comments can still match on code or description.
                if (query != null && query != "")
                {
                    items = (from o in items
                            where (o.code.Contains(query) ||
                            o.description.Contains(query) ||
                            o.comments != null && o.comments.Contains(query))
                            select o).ToList();
                }

                // Get total count
                int totalPages = 0;
                List<expense_item_type> pagedItems = null;
                if (items != null)
                {
                    // The page count is rounded up: 23 items with pageSize 10 give 23 / 10 = 2
                    // with remainder 3, so totalPages becomes 3. A pageSize of 0 throws
                    // DivideByZeroException, which the catch turns into null.
                    totalPages = (items.Count() / Convert.ToInt32(Paging.pageSize));
                    int remainder;
                    Math.DivRem(items.Count(), Convert.ToInt32(Paging.pageSize), out remainder);
                    if (remainder > 0)
                    {
                        totalPages++;
                    }
                    // pageIndex is 1-based: pageIndex 3 with pageSize 10 skips 20 items and takes
                    // items 21 to 23 of the example above. An index past the last page yields an
                    // empty list. pageIndex 0 gives a negative skip, which Skip treats as zero, so
                    // it returns the first page.
                    pagedItems = items.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList();
                }
                // The return type is object because the result is an anonymous type holding
                // TotalPages and SearchResult.
                return (new { TotalPages = totalPages, SearchResult = pagedItems });
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ExpenseManager:SearchUnusedCompanyRolesPaged", CompanyID.ToString());
                return null;
            }
        }
        /// <summary>
        /// Grants an item type to a role by adding an expense_role_item_type link only when none
        /// exists for this type, role and company, so repeated calls leave a single link. On
        /// success it returns the caller's object unchanged.
        /// </summary>
        public expense_item_type AddUpdateExpenseRoleItemType(int roleID, expense_item_type expItemType, LoginInfo LoginUser)
        {
            try
            {
                // Only the input's type_id is read here, so the other fields of expItemType do not
                // affect the result.
                var roleItem = db.expense_role_item_type.Where(o => o.type_id == expItemType.type_id && o.company_id == LoginUser.company && o.role_id == roleID).FirstOrDefault();
                if (roleItem == null)
                {
                    expense_role_item_type item = new expense_role_item_type();
                    item.company_id = LoginUser.company;
                    item.role_id = roleID;
                    item.type_id = expItemType.type_id;
                    db.expense_role_item_type.Add(item);
                    db.SaveChanges();
                }
                return expItemType;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateExpenseRoleItemType", LoginUser.username);
                return null;
            }
        }
        /// <summary>
        /// Returns true both when a link was removed and when none existed, and returns false only
        /// after an exception has been logged.
        /// </summary>
        public bool deleteExpenseRoleItemType(int roleID, expense_item_type expItemType, LoginInfo loginUser)
        {
            try
            {
                var roleItem = db.expense_role_item_type.Where(o => o.type_id == expItemType.type_id && o.role_id == roleID && o.company_id == loginUser.company).FirstOrDefault();
                if (roleItem != null)
                {
                    db.expense_role_item_type.Remove(roleItem);
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:deleteExpenseItemType", expItemType.type_id.ToString());
                return false;
            }
        }
        /// <summary>
        /// Links every item type of the company that roleID does not yet have, including inactive
        /// ones, since no active filter applies. The already-linked ids are read first so the
        /// second query can exclude them. All new links are written by one SaveChanges, and any
        /// exception returns false.
        /// </summary>
        public Boolean AddRemainingExpenseTypesToRole(int roleID, LoginInfo loginUser)
        {
            try
            {
                // 1. Fetch existing expense_role_item_type records for this role/company
                var existingTypeIds = db.expense_role_item_type
                    .Where(rt => rt.role_id == roleID && rt.company_id == loginUser.company)
                    .Select(rt => rt.type_id)
                    .ToList();

                // 2. Get all expense_item_type records not already assigned to this role/company
                var additionalTypes = db.expense_item_type
                    .Where(ei => ei.company_id == loginUser.company
                              && !existingTypeIds.Contains(ei.type_id))
                    .ToList();

                // 3. Add new expense_role_item_type records for each missing type
                foreach (var type in additionalTypes)
                {
                    // Only the three key fields are set on each new link.
                    var newRole = new expense_role_item_type
                    {
                        type_id = type.type_id,
                        company_id = loginUser.company,
                        role_id = roleID,
                    };
                    db.expense_role_item_type.Add(newRole);
                }

                // 4. Save changes
                if (additionalTypes.Count > 0)
                {
                    // When every type is already linked, nothing is added, no save runs, and the
                    // method still returns true.
                    db.SaveChanges();
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddRemainingTypesToRole", roleID.ToString());
                return false;
            }
        }

        // ExpensePayment Types
        public expense_payment_type AddUpdateExpensePaymentType(expense_payment_type expPaymentType, LoginInfo LoginUser)
        {
            try
            {
                // Same dispatch as AddUpdateExpenseItemType: type_id 0 creates a payment type, and
                // any other value updates the existing one.
                if (expPaymentType.type_id == 0)
                {
                    expPaymentType = addExpensePaymentType(expPaymentType, LoginUser);
                }
                else
                {
                    expPaymentType = updateExpensePaymentType(expPaymentType, LoginUser);
                }
                return expPaymentType;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateExpensePaymentType", expPaymentType.type_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Works like AddUpdateExpenseItemTypes: one result per input in order, null for each
        /// failure, and earlier items stay saved if a later one fails.
        /// </summary>
        public List<expense_payment_type> AddUpdateExpensePaymentTypes(List<expense_payment_type> items, LoginInfo LoginUser)
        {
            try
            {
                List<expense_payment_type> returnItems = new List<expense_payment_type>();
                foreach (expense_payment_type item in items)
                {
                    var newObjItem = AddUpdateExpensePaymentType(item, LoginUser);
                    returnItems.Add(newObjItem);
                }
                return returnItems;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateExpensePaymentTypes", LoginUser.person_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Copies only code, description, comments, base_type_id and active from the input. Company
        /// and audit fields come from LoginUser, and can_delete starts true. The returned entity
        /// carries the database-generated type_id.
        /// </summary>
        public expense_payment_type addExpensePaymentType(expense_payment_type expItemType, LoginInfo LoginUser)
        {
            try
            {
                expense_payment_type item = new expense_payment_type();
                item.code = expItemType.code;
                item.description = expItemType.description;
                item.comments = expItemType.comments;
                item.company_id = LoginUser.company;
                item.base_type_id = expItemType.base_type_id;
                item.active = expItemType.active;
                item.create_user = LoginUser.person_id;
                item.create_date = System.DateTime.Now;
                item.create_time = System.DateTime.Now.TimeOfDay;
                item.last_user = LoginUser.person_id;
                item.last_update = System.DateTime.Now;
                item.last_time = System.DateTime.Now.TimeOfDay;
                item.can_delete = true;
                db.expense_payment_type.Add(item);
                db.SaveChanges();
                return item;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:addExpensePaymentType", LoginUser.username);
                return null;
            }
        }
        /// <summary>
        /// Uses the same 0, -1 and 1 result codes as deleteExpenseItemType, and likewise takes the
        /// company from CurrentProfile rather than from a parameter.
        /// </summary>
        public int deleteExpensePaymentType(expense_payment_type expPaymentType)
        {
            try
            {
                var DBItem = db.expense_payment_type.Where(o => o.type_id == expPaymentType.type_id && o.company_id == CurrentProfile.LoginUser.company).FirstOrDefault();
                if (DBItem == null)
                {
                    return 0;
                }
                if (!DBItem.can_delete)
                {
                    return -1;
                }
                if (DBItem != null)
                {
                    db.expense_payment_type.Remove(DBItem);
                    db.SaveChanges();
                }
                return 1;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:deleteExpensePaymentType", expPaymentType.type_id.ToString());
                return 0;
            }
        }
        /// <summary>
        /// Updates only the text fields, base_type_id, active and the last_* stamps of the
        /// company's row. A missing row makes the first assignment throw, so the result is null.
        /// </summary>
        public expense_payment_type updateExpensePaymentType(expense_payment_type expPaymentType, LoginInfo LoginUser)
        {
            try
            {
                var DBItem = db.expense_payment_type.Where(o => o.type_id == expPaymentType.type_id && o.company_id == LoginUser.company).FirstOrDefault();
                DBItem.code = expPaymentType.code;
                DBItem.description = expPaymentType.description;
                DBItem.comments = expPaymentType.comments;
                DBItem.company_id = LoginUser.company;
                DBItem.base_type_id = expPaymentType.base_type_id;
                DBItem.active = expPaymentType.active;
                DBItem.last_user = LoginUser.person_id;
                DBItem.last_update = System.DateTime.Now;
                DBItem.last_time = System.DateTime.Now.TimeOfDay;
                db.SaveChanges();
                return DBItem;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:updateExpensePaymentType", expPaymentType.type_id.ToString());
                return null;
            }
        }
    
        // ExpenseItemGroup
        public ExpenseItemGroup AddUpdateExpenseItemGroupA(ExpenseItemGroup expItemGroup, LoginInfo LoginUser)
        {
            try
            {
                // group_id 0 routes to addExpenseItemGroupA and anything else to
                // updateExpenseItemGroupA. The B and C variants below follow the same pattern with
                // their own add and update methods.
                if (expItemGroup.group_id == 0)
                {
                    expItemGroup = addExpenseItemGroupA(expItemGroup, LoginUser);
                }
                else
                {
                    expItemGroup = updateExpenseItemGroupA(expItemGroup, LoginUser);
                }
                return expItemGroup;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateExpenseItemGroupA", expItemGroup.group_id.ToString());
                return null;
            }
        }
        public ExpenseItemGroup AddUpdateExpenseItemGroupB(ExpenseItemGroup expItemGroup, LoginInfo LoginUser)
        {
            try
            {
                // Same group_id dispatch, sent to the B add and update methods.
                if (expItemGroup.group_id == 0)
                {
                    expItemGroup = addExpenseItemGroupB(expItemGroup, LoginUser);
                }
                else
                {
                    expItemGroup = updateExpenseItemGroupB(expItemGroup, LoginUser);
                }
                return expItemGroup;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateExpenseItemGroupA", expItemGroup.group_id.ToString());
                return null;
            }
        }
        public ExpenseItemGroup AddUpdateExpenseItemGroupC(ExpenseItemGroup expItemGroup, LoginInfo LoginUser)
        {
            try
            {
                // Same group_id dispatch, sent to the C add and update methods.
                if (expItemGroup.group_id == 0)
                {
                    expItemGroup = addExpenseItemGroupC(expItemGroup, LoginUser);
                }
                else
                {
                    expItemGroup = updateExpenseItemGroupC(expItemGroup, LoginUser);
                }
                return expItemGroup;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateExpenseItemGroupC", expItemGroup.group_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Runs AddUpdateExpenseItemGroupA over the list, keeping input order with a null for each
        /// item that failed. The B and C versions below do the same with their own single-item
        /// method.
        /// </summary>
        public List<ExpenseItemGroup> AddUpdateExpenseItemGroupsA(List<ExpenseItemGroup> items, LoginInfo LoginUser)
        {
            try
            {
                List<ExpenseItemGroup> returnItems = new List<ExpenseItemGroup>();
                foreach (ExpenseItemGroup item in items)
                {
                    var newObjItem = AddUpdateExpenseItemGroupA(item, LoginUser);
                    returnItems.Add(newObjItem);
                }
                return returnItems;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateExpenseItemGroupsA", LoginUser.person_id.ToString());
                return null;
            }
        }
        public List<ExpenseItemGroup> AddUpdateExpenseItemGroupsB(List<ExpenseItemGroup> items, LoginInfo LoginUser)
        {
            try
            {
                List<ExpenseItemGroup> returnItems = new List<ExpenseItemGroup>();
                foreach (ExpenseItemGroup item in items)
                {
                    var newObjItem = AddUpdateExpenseItemGroupB(item, LoginUser);
                    returnItems.Add(newObjItem);
                }
                return returnItems;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateExpenseItemGroupsB", LoginUser.person_id.ToString());
                return null;
            }
        }
        public List<ExpenseItemGroup> AddUpdateExpenseItemGroupsC(List<ExpenseItemGroup> items, LoginInfo LoginUser)
        {
            try
            {
                List<ExpenseItemGroup> returnItems = new List<ExpenseItemGroup>();
                foreach (ExpenseItemGroup item in items)
                {
                    var newObjItem = AddUpdateExpenseItemGroupC(item, LoginUser);
                    returnItems.Add(newObjItem);
                }
                return returnItems;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateExpenseItemGroupsC", LoginUser.person_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Copies the DTO's fields into a new expense_item_group_a entity. Unlike
        /// addExpenseItemType, it returns the caller's DTO rather than the entity, so the audit
        /// stamps set here are not visible in the result.
        /// </summary>
        public ExpenseItemGroup addExpenseItemGroupA(ExpenseItemGroup expItemGroup, LoginInfo LoginUser)
        {
            try
            {
                expense_item_group_a item = new expense_item_group_a();
                item.code = expItemGroup.code;
                item.description = expItemGroup.description;
                item.comments = expItemGroup.comments;
                item.company_id = LoginUser.company;
                item.active = expItemGroup.active;
                item.create_user = LoginUser.person_id;
                item.create_date = System.DateTime.Now;
                item.create_time = System.DateTime.Now.TimeOfDay;
                item.last_user = LoginUser.person_id;
                item.last_update = System.DateTime.Now;
                item.last_time = System.DateTime.Now.TimeOfDay;
                item.can_delete = true;
                db.expense_item_group_a.Add(item);
                db.SaveChanges();
                // SaveChanges has just assigned the key. Without this copy the returned DTO would
                // keep group_id 0, and a later AddUpdateExpenseItemGroupA call with it would
                // insert a new row instead of updating this one.
                expItemGroup.group_id = item.group_id;
                return expItemGroup;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:addExpenseItemGroupA", LoginUser.username);
                return null;
            }
        }
    }
}
