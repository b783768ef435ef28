/*
 * Reads expense headers and their item lines from the shared `db` context and maps them into
 * presentation objects, with dates formatted as day/month/year strings and status text looked up
 * in a localized list. getExpenseInfo pairs a company-checked header with the items the caller may
 * see. getVisibleExpenseItems and getAccountableExpenseItems each build a filtered query and pass
 * it on to getExpenseItems, which orders the rows, copies their fields and resolves a base-type
 * code for each item from two lookup lists loaded once per call. Most read methods log an
 * exception and return null instead of throwing. The remaining methods map statuses to folders and
 * record that a person has read an expense.
 */
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Npgsql;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {

        //----------EXPENSE INFO----------

        public ExpenseInfo getExpenseInfo(int expenseID, LoginInfo LoginUser)
        {
            try
            {
                ExpenseInfo expenseInfo = new ExpenseInfo();

                // The header comes from the company-checked overload, so an expense owned by
                // another company yields a null header, the same as a missing one.
                expenseInfo.Header = getExpenseHeader(expenseID, LoginUser);
                expenseInfo.Details = getVisibleExpenseItems(expenseID, LoginUser);

                // An expense with no visible items still gets a result, because getExpenseItems
                // returns an empty list rather than null. Null here means the header was not found
                // or one of the lookups failed.
                if (expenseInfo.Header == null | expenseInfo.Details == null)
                {
                    return null;
                }

                return expenseInfo;
            }
            catch (Exception ex)
            {
                // Failures and not-found cases both return null, so callers cannot tell them
                // apart.
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:getExpenseInfo", "");
                return null;
            }
        }

        //----------EXPENSE HEADER----------

        public ExpenseMain getExpenseHeader(int expenseID, LoginInfo LoginUser)
        {
            try
            {
                // The client pattern is converted once and reused for both the start and end
                // dates.
                string sDf = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");

                // Filtering on company as well as id stops a caller from reading another company's
                // expense by guessing its id.
                expense expense = db.expense
                    .Where(eh =>
                        eh.expense_id == expenseID &
                        eh.company_id == LoginUser.company
                    )
                    .FirstOrDefault();

                if (expense == null)
                {
                    return null;
                }

                // status_descr uses the caller's language and is an empty string when the status
                // id is not in the localized list.
                ExpenseMain eh_ret = new ExpenseMain()
                {
                    expense_id = expense.expense_id,
                    company_id = expense.company_id,
                    category_id = expense.category_id,
                    comments = expense.comments,
                    description = expense.description,
                    is_away = expense.is_away,
                    person_id = expense.person_id,
                    total_expense_value = expense.total_expense_value,
                    total_approved_value = expense.total_approved_value,
                    startdate = languagefunctions.formatDate(expense.startdate, sDf),
                    enddate = languagefunctions.formatDate(expense.enddate, sDf),
                    status = expense.status,
                    status_descr = getExpenseStatusDescription(expense.status, LoginUser.language),
                    title = expense.title,
                    mileage_finalized = expense.mileage_finalized
                };

                return eh_ret;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:getExpenseHeader", expenseID.ToString());
                return null;
            }
        }

        /// <summary>
        /// This overload has no company check, so it must only be called where access was already
        /// decided; the status description uses the default language.
        /// </summary>
        public ExpenseMain getExpenseHeader(int expenseID)
        {
            try
            {
                string sDf = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");

                expense expense = db.expense
                    .Where(eh =>
                        eh.expense_id == expenseID
                    )
                    .FirstOrDefault();

                if (expense == null)
                {
                    return null;
                }

                ExpenseMain eh_ret = new ExpenseMain()
                {
                    expense_id = expense.expense_id,
                    company_id = expense.company_id,
                    category_id = expense.category_id,
                    comments = expense.comments,
                    description = expense.description,
                    is_away = expense.is_away,
                    person_id = expense.person_id,
                    total_expense_value = expense.total_expense_value,
                    total_approved_value = expense.total_approved_value,
                    startdate = languagefunctions.formatDate(expense.startdate, sDf),
                    enddate = languagefunctions.formatDate(expense.enddate, sDf),
                    status = expense.status,
                    status_descr = getExpenseStatusDescription(expense.status),
                    title = expense.title,
                    mileage_finalized = expense.mileage_finalized
                };

                return eh_ret;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:getExpenseHeader", expenseID.ToString());
                return null;
            }

        }

        /// <summary>
        /// Passes the caller's person and company to the id-based overload, so the default query is
        /// restricted to the caller's company.
        /// </summary>
        public List<ExpenseItem> getExpenseItems(int expenseID, LoginInfo LoginUser, IQueryable<expense_item> overrideQuery = null)
        {
            try
            {

                List<ExpenseItem> lExpenseList = new List<ExpenseItem> ();

                return getExpenseItems(expenseID, LoginUser.person_id, LoginUser.company, overrideQuery);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:getExpenseItems", expenseID.ToString());
                return null;
            }
        }

        public List<ExpenseItem> getExpenseItems(int expenseID, int personID, int companyID, IQueryable<expense_item> overrideQuery = null)
        {
            try
            {
                // Every date on the returned items is formatted with this pattern, so they all
                // share one string layout.
                string sDf = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");

                // Both lookup lists are loaded once before the loop, so each item's base type is
                // resolved in memory instead of with a query per item. Item types are limited to
                // companyID.
                List<sys_expense_item_base_type> lBaseTypes = getExpenseItemBaseTypes();
                List<expense_item_type> lItemTypes = getExpenseItemTypes(companyID);

                List<expense_item> itemList = new List<expense_item>();

                if (overrideQuery == null)
                {
                    // Default query: all items of the expense within the company, hidden and
                    // non-accountable ones included.
                    itemList = db.expense_item
                    .Where(ei =>
                        ei.expense_id == expenseID &
                        ei.company_id == companyID
                    )
                    .OrderBy(ei => ei.expense_date)
                    .ToList();

                } else
                {
                    // With an override, expenseID and companyID no longer filter the rows, because
                    // the caller's query alone decides which items appear. companyID still selects
                    // the item types. The rows are re-ordered by expense_date whatever order the
                    // query had.
                    itemList = overrideQuery
                    .OrderBy(ei => ei.expense_date)
                    .ToList();
                }

                List<ExpenseItem> lExpenseList = new List<ExpenseItem>();

                // The loop copies each entity into a new ExpenseItem, keeping the date order, so
                // callers never receive tracked entities.
                for (int i = 0; i < itemList.Count; i++)
                {

                    ExpenseItem itemToAdd = new ExpenseItem();

                    itemToAdd.expense_item_id = itemList[i].expense_item_id;
                    itemToAdd.expense_id = itemList[i].expense_id;
                    itemToAdd.company_id = itemList[i].company_id;
                    itemToAdd.comments = itemList[i].comments;
                    itemToAdd.description = itemList[i].description;
                    itemToAdd.expense_amount = itemList[i].expense_amount;
                    itemToAdd.expense_amount_approved = itemList[i].expense_amount_approved;
                    // The date is returned as a formatted string, not a DateTime.
                    itemToAdd.expense_date = languagefunctions.formatDate(itemList[i].expense_date, sDf);
                    itemToAdd.group_a = itemList[i].group_a;
                    itemToAdd.group_b = itemList[i].group_b;
                    itemToAdd.group_c = itemList[i].group_c;
                    itemToAdd.internal_supplier_id = itemList[i].internal_supplier_id;
                    itemToAdd.invoice_code = itemList[i].invoice_code;
                    itemToAdd.invoice_number = itemList[i].invoice_number;
                    itemToAdd.is_away = itemList[i].is_away;
                    itemToAdd.is_locked = itemList[i].is_locked;
                    itemToAdd.is_hidden = itemList[i].is_hidden;
                    itemToAdd.is_accountable = itemList[i].is_accountable;
                    itemToAdd.payment_type = itemList[i].payment_type;
                    itemToAdd.person_id = itemList[i].person_id;
                    itemToAdd.status = itemList[i].status;
                    itemToAdd.supplier_description = itemList[i].supplier_description;
                    itemToAdd.type_id = itemList[i].type_id;
                    itemToAdd.tax_category = itemList[i].tax_category;

                    // The base-type code is resolved in two steps. For example, an item of type 7
                    // whose company type row has base_type_id 3 gets the code of base type 3. If
                    // type 7 is missing from the company's types, FirstOrDefault yields 0, and the
                    // code is null unless a base type with id 0 exists.
                    int baseTypeID = lItemTypes
                            .Where(t =>
                                t.type_id == itemToAdd.type_id
                                )
                            .Select(t => t.base_type_id)
                            .FirstOrDefault();

                    itemToAdd.baseTypeCode = lBaseTypes
                            .Where(o =>
                                o.type_id == baseTypeID
                                )
                            .Select(o => o.code)
                            .FirstOrDefault();

                    itemToAdd.fuel_liters = itemList[i].fuel_liters;
                    itemToAdd.fuel_kilometers = itemList[i].fuel_kilometers;
                    itemToAdd.fuel_vehicle = itemList[i].fuel_vehicle;
                    itemToAdd.voucher_type = itemList[i].voucher_type;

                    lExpenseList.Add(itemToAdd);

                }

                // Returns an empty list when no rows match, and null only after an exception.
                return lExpenseList;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:getExpenseItems", expenseID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Restricts the items to accountable ones. The ordering here is repeated inside
        /// getExpenseItems.
        /// </summary>
        public List<ExpenseItem> getAccountableExpenseItems(int expenseID, LoginInfo LoginUser)
        {
            try
            {
                IQueryable<expense_item> itemList = db.expense_item
                .Where(ei =>
                    ei.expense_id == expenseID &
                    ei.company_id == LoginUser.company &
                    ei.is_accountable == true
                )
                .OrderBy(ei => ei.expense_date);

                // The LoginInfo overload forwards this query unchanged as the override.
                return getExpenseItems(expenseID, LoginUser, itemList);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:getAccountableExpenseItems", expenseID.ToString());
                return null;
            }
        }

    public List<ExpenseItem> getVisibleExpenseItems(int expenseID, LoginInfo LoginUser)
        {
            try
            {

                bool isAdmin = false;
                bool isBroker = false;

                // Admin and broker licences are checked separately, and either one lifts the
                // hidden-item filter.
                if(LoginUser.license == (int)licenseType.Admin)
                {
                    isAdmin = true;
                }

                if (LoginUser.license == (int)licenseType.Broker)
                {
                    isBroker = true;
                }

                 // Users other than admins and brokers see only items that are not hidden.
                 if(!(isAdmin | isBroker))
                {
                    IQueryable<expense_item> itemList = db.expense_item
                    .Where(ei =>
                        ei.expense_id == expenseID &
                        ei.company_id == LoginUser.company &
                        ei.is_hidden == false
                    )
                    .OrderBy(ei => ei.expense_date);

                    return getExpenseItems(expenseID, LoginUser, itemList);
                }

                // Admins and brokers get the default query, which includes hidden items.
                return getExpenseItems(expenseID, LoginUser);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:getVisibleExpenseItems", expenseID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Creates a new listManager on the shared context for each call. It returns an empty
        /// string instead of null when the id is unknown, so the result can be displayed directly.
        /// </summary>
        public string getExpenseStatusDescription(int statusID, string lang = "en")
        {

            listManager lm = new listManager(db);

            string description = "";

            string e = lm.ExpenseStatuses(lang).Where(s => s.id == statusID).Select(s => s.description).FirstOrDefault();

            if (e != null)
            {

                description = e;
            }

            return description;
        }

        /// <summary>
        /// Works like getExpenseStatusDescription but over the folder list. The language must be
        /// supplied here because it has no default.
        /// </summary>
        public string getExpensesFolderDescription(int folderID, string lang)
        {

            listManager lm = new listManager(db);

            string description = "";

            string e = lm.ExpenseFolders(lang).Where(s => s.id == folderID).Select(s => s.description).FirstOrDefault();

            if (e != null)
            {

                description = e;
            }

            return description;
        }

        /// <summary>
        /// Maps a status id to the folder that lists it.
        /// </summary>
        public int getExpenseFolderFromStatus(int statusID)
        {
            switch (statusID)
            {
                case (int)expenseStatus.Incomplete:
                    {
                        return (int)expenseFolders.Incomplete;
                    }
                case (int)expenseStatus.FinancialReview:
                    {
                        return (int)expenseFolders.FinancialReview;
                    }
                case (int)expenseStatus.Approved:
                    {
                        return (int)expenseFolders.Approved;
                    }
                case (int)expenseStatus.Finalized:
                    {
                        return (int)expenseFolders.Finalized;
                    }
                // Cancelled expenses share the Finalized folder, so that folder holds both
                // outcomes.
                case (int)expenseStatus.Cancelled:
                    {
                        return (int)expenseFolders.Finalized;
                    }
                // Any status id not listed above maps to the Unknown folder.
                default:
                    {
                        return (int)expenseFolders.Unknown;
                    }
            }
        }

        /// <summary>
        /// Loads every base type without a company filter. There is no try/catch, so exceptions
        /// reach the caller; getExpenseItems catches them in its own handler.
        /// </summary>
        public List<sys_expense_item_base_type> getExpenseItemBaseTypes()
        {
                return db.sys_expense_item_base_type.Select(ibt => ibt).ToList();
        }
    
        public List<expense_item_type> getExpenseItemTypes(LoginInfo LoginUser)
        {
            return getExpenseItemTypes(LoginUser.company);
        }

        /// <summary>
        /// Returns an empty list for a company with no item types. Items of that company then get a
        /// null baseTypeCode unless a base type with id 0 exists.
        /// </summary>
        public List<expense_item_type> getExpenseItemTypes(int companyID)
        {
            return db.expense_item_type
                .Where(it => it.company_id == companyID)
                .ToList();
        }

        /// <summary>
        /// Works as an upsert of the read flag for the caller and one expense: an existing row is
        /// updated, otherwise a new row is added. It returns false after logging if any step
        /// throws.
        /// </summary>
        public bool SetExpensestViewStatusRead(LoginInfo loginUser, int expenseID)
        {
            try
            {
                int personID = loginUser.person_id;

                // Looks for a row keyed by person and expense, so each person keeps a separate
                // read flag for each expense.
                var query = db.expense_view_status
                    .Where(o =>
                        o.person_id == personID &
                        o.expense_id == expenseID)
                    .FirstOrDefault();

                if (query != null)
                {
                    // Sets the flag on the tracked entity, so SaveChanges writes it as an update.
                    query.view_status = 1;
                }
                else
                {
                    expense_view_status db_status = new expense_view_status();

                    db_status.expense_id = expenseID;
                    db_status.person_id = personID;
                    db_status.view_status = 1;

                    db.expense_view_status.Add(db_status);
                }

                // A single SaveChanges persists whichever branch ran, the update or the insert.
                db.SaveChanges();

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:SetExpensestViewStatusRead", "");
                return false;
            }

        }

    }
}
