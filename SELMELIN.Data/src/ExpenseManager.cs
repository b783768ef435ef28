/*
 * Saves expense reports, each a header with its items, through one Entity Framework context, and
 * moves them on to submission or to templates. SaveExpense checks the monthly limits first and
 * stops when any sum is over the limit. Otherwise it totals the accountable items, writes the
 * header through SaveExpenseMain and writes each item through SaveExpenseItem under the header's
 * id. It then marks the lookup rows the report uses as not deletable and removes the items listed
 * for deletion. SubmitExpense first adds the stored items the client did not send, then saves into
 * the approval chain or straight as approved. Templates reuse the same save path with every id
 * zeroed, and deletes go through raw SQL.
 */
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Spatial;
using System.Data.SqlClient;
using System.Data.Entity;
using Dapper;
using Npgsql;
using Microsoft.AspNet.Identity;
using System.Xml.Linq;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        /// <summary>
        /// Every method of this class works on this one context, so a change tracked by one call is
        /// written by the next SaveChanges from any method, not only the one that made it.
        /// </summary>
        private Entity.ApplicationDbContext db { get; set; }

        public ExpenseManager(Entity.ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }

        /// <summary>
        /// Marks the report's category, and every company vehicle named in the report's stored
        /// mileage rows, as not deletable, then saves once.
        /// </summary>
        public bool setExpenseHeaderPropertiesNonDeleted(ExpenseMain exp, int compID)
        {
            try
            {
                // Expense Type
                var currExpType = db.expense_category.Where(o => o.category_id == exp.category_id & o.company_id == compID).FirstOrDefault();

                // With no category row for this id and company, currExpType is null and this line
                // throws. The catch logs it and returns false, and no vehicle is marked because
                // the save is never reached.
                currExpType.can_delete = false;

                // Expense Mileage
                var currExpMil = db.expense_mileage.Where(o => o.expense_id == exp.expense_id & o.company_id == compID).ToList();

                // Expense Mileage > Get Vehicles involved
                var compVehicles = currExpMil.Select(o => o.vehicle_id).Distinct().ToList();

                // Company Vehicle
                var currCompVehicles = db.company_vehicle.Where(o => compVehicles.Contains(o.vehicle_id) & o.company_id == compID).ToList();

                foreach (var cv in currCompVehicles)
                {
                    cv.can_delete = false;
                }

                // Save
                db.SaveChanges();

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:setExpenseHeaderPropertiesNonDeleted", exp.expense_id.ToString());
                return false;
            }
        }

        /// <summary>
        /// Collects the distinct lookup ids used across all given items, loads the matching rows of
        /// this company and sets can_delete to false on each, so those rows count as in use. One
        /// SaveChanges writes them all. Items are not filtered, so items about to be deleted still
        /// mark their lookups.
        /// </summary>
        public bool setExpenseItemPropertiesNonDeleted(List<ExpenseItem> expDets, int compID)
        {
            // Taken before the try so the catch can log it. For an empty list FirstOrDefault gives
            // 0, the queries below match nothing and the save writes nothing.
            var errXpenseID = expDets.Select(o => o.expense_id).FirstOrDefault();
            try
            {
                // Get Ids involved in Expense 
                var groupaIds = new List<int>();
                var groupbIds = new List<int>();
                var groupcIds = new List<int>();
                var itemTypesIds = new List<int>();
                var paymentTypesIds = new List<int>();
                var taxCategIds = new List<int>();
                var vehicleIds = new List<int>();

                // Duplicates are dropped, so five items sharing one group put a single id in the
                // Contains list.
                groupaIds = expDets.Select(o => o.group_a).Distinct().ToList();
                groupbIds = expDets.Select(o => o.group_b).Distinct().ToList();
                groupcIds = expDets.Select(o => o.group_c).Distinct().ToList();
                itemTypesIds = expDets.Select(o => o.type_id).Distinct().ToList();
                paymentTypesIds = expDets.Select(o => o.payment_type).Distinct().ToList();
                taxCategIds = expDets.Select(o => o.tax_category).Distinct().ToList();
                vehicleIds = expDets.Select(o => o.fuel_vehicle).Distinct().ToList();

                // Query DB
                var groupaExpense = db.expense_item_group_a.Where(o => groupaIds.Contains(o.group_id) & o.company_id == compID).ToList();
                var groupbExpense = db.expense_item_group_b.Where(o => groupbIds.Contains(o.group_id) & o.company_id == compID).ToList();
                var groupcExpense = db.expense_item_group_c.Where(o => groupcIds.Contains(o.group_id) & o.company_id == compID).ToList();
                // Each query also filters by compID, so an id that belongs to another company
                // marks nothing.
                var typeExpense = db.expense_item_type.Where(o => itemTypesIds.Contains(o.type_id) & o.company_id == compID).ToList();
                var paymentTypeExpense = db.expense_payment_type.Where(o => paymentTypesIds.Contains(o.type_id) & o.company_id == compID).ToList();
                var taxCategExpense = db.company_tax_category.Where(o => taxCategIds.Contains(o.category_id) & o.company_id == compID).ToList();
                var vehicleExpense = db.company_vehicle.Where(o => vehicleIds.Contains(o.vehicle_id) & o.company_id == compID).ToList();

                foreach (var grpA in groupaExpense)
                {
                    grpA.can_delete = false;
                }
                foreach (var grpB in groupbExpense)
                {
                    grpB.can_delete = false;
                }
                foreach (var grpC in groupcExpense)
                {
                    grpC.can_delete = false;
                }
                foreach (var grpT in typeExpense)
                {
                    grpT.can_delete = false;
                }
                foreach (var grpP in paymentTypeExpense)
                {
                    grpP.can_delete = false;
                }
                foreach (var grpC in taxCategExpense)
                {
                    grpC.can_delete = false;
                }
                foreach (var v in vehicleExpense)
                {
                    v.can_delete = false;
                }

                // Save
                db.SaveChanges();

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:setExpenseItemPropertiesNonDeleted", errXpenseID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Called From Server with ViewModel, it changes to LoginInfo
        /// </summary>
        /// <param name="expenseInfo"></param>
        /// <param name="LoginUser"></param>
        /// <param name="asTemplate"></param>
        /// <returns></returns>
        public ExpenseInfo SaveExpense(ExpenseInfo expenseInfo, LoginInfo LoginUser, bool asTemplate = false)
        {
            // This overload only unpacks the user's company, person, language and license. All the
            // work is in the overload below.
            return SaveExpense(expenseInfo, LoginUser.company, LoginUser.person_id, LoginUser.language, LoginUser.license, asTemplate);
        }

        /// <summary>
        /// Runs the monthly-limit check and sets expense_month_limit_warningShown on each item
        /// whose type, year and month match an over-limit sum, when the type's month_limit_action
        /// is 10, 20 or 30. The flags are set only on the passed objects, and nothing is saved
        /// here. Once every item of a sum carries the flag, CheckExpenseMonthlyLimits skips that
        /// sum unless getWarningInAnyCase is set.
        /// </summary>
        public void SetMonthLimitValidationFlags(ExpenseInfo expInf, int compID, int persID, bool getWarningInAnyCase = false)
        {
            // Get Server Date
            var serverDateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");

            var overLimitTotals = CheckExpenseMonthlyLimits(expInf, compID, persID, getWarningInAnyCase);

            // Null covers both nothing over the limit and a null Details list, so the loop below
            // never sees a null list.
            if (overLimitTotals == null)
                return;

            var compItemTypes = db.expense_item_type.Where(t => t.company_id == compID).ToList();

            foreach (var it in expInf.Details)
            {
                // This can be null for a type the company lacks. Such an item cannot match a
                // total, because totals only hold company types with a limit, so the switch only
                // runs with a found type.
                var itemType = compItemTypes.Where(f => f.type_id == it.type_id).FirstOrDefault();

                // Parsed with the same format the check used, so the year and month here agree
                // with the grouping there.
                DateTime convDate_expenseDate = languagefunctions.parseDate(it.expense_date, serverDateFormat);

                foreach (var total in overLimitTotals)
                {
                    // The loop covers every item in Details, including non-accountable items and
                    // ids in DetailIdsToDelete, so those are flagged too when they share a type
                    // and month with an over-limit sum. Example: a total for type 7 in month 3
                    // flags each item of type 7 dated in month 3 of that year.
                    if (it.type_id == total.expense_type && convDate_expenseDate.Month == total.month && convDate_expenseDate.Year == total.year)
                    {
                        switch (itemType.month_limit_action)
                        {
                            case 10:
                            case 20:
                            case 30:
                                it.expense_month_limit_warningShown = true;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validate Monthly Limits, Save Expense Header, Save Expense Items, Delete Deleted Ids
        /// </summary>
        /// <param name="expenseInfo"></param>
        /// <returns></returns>
        public ExpenseInfo SaveExpense(ExpenseInfo expenseInfo, int company_id, int person_id, string language, int license, bool asTemplate = false)
        {
            // Each helper below calls SaveChanges itself. When an item fails and null is returned,
            // the header and the earlier items stay saved.
            try
            {

                // Validate Monthly Limits
                if (!asTemplate)
                    expenseInfo.MonthExpenseTypeOverLimit = CheckExpenseMonthlyLimits(expenseInfo, company_id, person_id);

                // When any sum is over the limit, the report is returned unsaved with the sums
                // attached, and callers tell this apart from a save by the non-null list.
                // Templates skip the check, but a list already set on the input still returns
                // here.
                if (expenseInfo.MonthExpenseTypeOverLimit != null)
                    return expenseInfo;

                // Calculate Totals
                decimal totalExpense = 0;
                decimal totalApproved = 0;

                // Only accountable items count: accountable amounts 100 and 50 plus a
                // non-accountable 20 give total_expense_value 150. A null Details list throws
                // here, and the catch returns null.
                foreach (var i in expenseInfo.Details.Where(f => f.is_accountable == true).ToList())
                {
                    totalExpense = totalExpense + i.expense_amount;
                }

                expenseInfo.Header.total_expense_value = totalExpense;

                // Summed the same way from expense_amount_approved. SaveExpenseMain replaces it
                // with the expense total when it adds a new header.
                foreach (var i in expenseInfo.Details.Where(f => f.is_accountable == true).ToList())
                {
                    totalApproved = totalApproved + i.expense_amount_approved;
                }

                expenseInfo.Header.total_approved_value = totalApproved;

                // Save Expense Header   
                ExpenseMain expenseHeader = null;

                // SaveExpenseMain fills this same header object with the expense_id and the
                // owner's person_id, which the item loop and the delete query below read.
                expenseHeader = SaveExpenseMain(expenseInfo.Header, company_id, person_id, language, asTemplate);

                if (expenseHeader == null)
                    return null;

                // OK: Save Expense Item
                setExpenseHeaderPropertiesNonDeleted(expenseHeader, company_id);

                // Items are saved under the header's id and owned by the header's person, which
                // for an existing report is its stored owner rather than the caller. person_id is
                // only recorded as last and creating user.
                foreach (var item in expenseInfo.Details)
                {
                    item.expense_id = expenseHeader.expense_id;
                    var expenseItem = SaveExpenseItem(item, company_id, person_id, expenseHeader.person_id, license);

                    if (expenseItem == null)
                        return null;
                }

                setExpenseItemPropertiesNonDeleted(expenseInfo.Details, company_id);

                // OK: Delete Deleted Ids specified in input lists
                if (expenseInfo.DetailIdsToDelete != null)
                {
                    // Limited to this report and company, so ids in DetailIdsToDelete that belong
                    // to another report are not removed. The removals are written by the
                    // SaveChanges below, together with anything else still tracked.
                    var arrtoDelete = db.expense_item.Where(ei => ei.expense_id == expenseInfo.Header.expense_id && ei.company_id == company_id && expenseInfo.DetailIdsToDelete.Contains(ei.expense_item_id)).ToList();

                    foreach (var a in arrtoDelete)
                    {
                        db.expense_item.Remove(a);
                    }
                }

                // Save Expense
                db.SaveChanges();
                return expenseInfo;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:SaveExpense", "");
                return null;
            }
        }

        public int DeleteExpense(int expense_id)
        {
            try
            {
                db.Database.ExecuteSqlCommand(" SELECT delete_expense(@p0); ", expense_id);
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:DeleteExpense", "");
                return 0;
            }
        }

        /// <summary>
        /// Deletes one item by id with raw SQL outside the context, so an entity for that row
        /// already tracked by the context is not updated. Returns 1 even when no row matched.
        /// </summary>
        public int DeleteExpenseItem(int expense_item_id)
        {
            try
            {
                db.Database.ExecuteSqlCommand(" DELETE FROM expense_item where expense_item_id = @p0;", expense_item_id);
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:DeleteExpenseItem", "");
                return 0;
            }
        }

        public ExpenseInfo SubmitExpense(ExpenseInfo expenseInfo, LoginInfo LoginUser)
        {
            return SubmitExpense(expenseInfo, LoginUser.company, LoginUser.person_id,
                                             LoginUser.language, LoginUser.username, LoginUser.license);
        }

        public ExpenseInfo SubmitExpense(ExpenseInfo expenseInfo, int company_id, int person_id,
                                         string language, string username, int license)
        {
            // Only success, plus MonthExpenseTypeOverLimit when a limit is exceeded, are set on
            // the returned object. The saved report itself is not returned.
            try
            {
                ExpenseInfo result = new ExpenseInfo();

                // An id other than 0 means the report is stored, so stored items the client did
                // not send are appended. The totals and the limit check then cover the whole
                // report, not only the edited items.
                if (expenseInfo.Header.expense_id != 0)
                {
                    // Expense Id Passed
                    // Edit operation, so get expense from server
                    var receivedExpenseItemsIDs = expenseInfo.Details.Select(o => o.expense_item_id).ToList();
                    // A null list is replaced with an empty one so the query below always has a
                    // list to test against.
                    if (expenseInfo.DetailIdsToDelete == null)
                        expenseInfo.DetailIdsToDelete = new List<int>();

                    // Filters: Not received Items, Not deleted Items and Accountable
                    var remainingExpenseItems = db.expense_item.Where(ei => ei.expense_id == expenseInfo.Header.expense_id && ei.company_id == company_id
                                                                  && ei.is_accountable == true && !receivedExpenseItemsIDs.Contains(ei.expense_item_id)
                                                                  && !expenseInfo.DetailIdsToDelete.Contains(ei.expense_item_id)).OrderBy(ei => ei.expense_date);

                    // The query is passed unexecuted and ordered by date. Only stored accountable
                    // items that were neither sent nor marked for deletion are added. Leaving out
                    // non-accountable ones does not change the totals, which only count
                    // accountable items.
                    var currentExpense = getExpenseItems(expenseInfo.Header.expense_id, person_id, company_id, remainingExpenseItems);

                    if (currentExpense != null)
                        expenseInfo.Details.AddRange(currentExpense);
                }

                // Set Approved Amount = Total Expense for all accountable items
                foreach (var item in expenseInfo.Details.Where(f => f.is_accountable == true).ToList())
                {
                    // Each accountable item is approved at its full claimed amount, so after the
                    // save total_approved_value equals total_expense_value.
                    item.expense_amount_approved = item.expense_amount;
                }

                // Check if Expense Approvals workflow is Set
                var sucesss = false;

                // With an approval chart the report is saved and then passed to setApprovals.
                // Without one it is saved and marked approved at once.
                if (ExpenseChartExists(company_id) == true)
                {
                    var saveTopic = SaveExpense(expenseInfo, company_id, person_id, language, license, false);

                    if (saveTopic == null)
                    {
                        sucesss = false;
                        result.success = sucesss;
                        return result;
                    }

                    // An over-limit result reports success true with the sums while nothing was
                    // saved, so callers must check MonthExpenseTypeOverLimit before treating
                    // success as a submission.
                    if (saveTopic.MonthExpenseTypeOverLimit != null)
                    {
                        result.MonthExpenseTypeOverLimit = saveTopic.MonthExpenseTypeOverLimit;
                        result.success = true;
                        return result;
                    }
                    sucesss = setApprovals(expenseInfo.Header, company_id, person_id, username);
                }
                else
                {
                    // For a new report, the first save adds the header, which SaveExpenseMain
                    // forces to Incomplete, and gives the header its new id. The second save then
                    // finds that row and, as an update, stores status Approved.
                    SaveExpense(expenseInfo, company_id, person_id, language, license, false);
                    expenseInfo.Header.status = (int)expenseStatus.Approved;
                    var saveTopic = SaveExpense(expenseInfo, company_id, person_id, language, license, false);
                    sucesss = true;
                    if (saveTopic == null)
                    {
                        sucesss = false;
                    }
                }

                result.success = sucesss;
                return result;
            }
            catch (Exception ex)
            {
                // Any exception gives a fresh result with success false, logged without an id.
                ExpenseInfo result = new ExpenseInfo();
                result.success = false;
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:SubmitExpense", "");
                return result;
            }
        }

        /// <summary>
        /// Zeroing the header and item ids makes the lookups in SaveExpenseMain and SaveExpenseItem
        /// miss the source rows, so new rows are added and the source report stays as it was.
        /// asTemplate skips the limit check and gives the copy the template status.
        /// </summary>
        public bool CreateNewExpenseTemplate(ExpenseInfo expenseInfo, LoginInfo LoginUser)
        {
            // Add Type Header
            expenseInfo.Header.expense_id = 0;

            // Add Details Values
            foreach (var exp in expenseInfo.Details)
            {
                exp.expense_id = 0;
                exp.expense_item_id = 0;
            }

            // Save Topic
            expenseInfo = SaveExpense(expenseInfo, LoginUser, asTemplate: true);

            // SaveExpense returns null on any failure, which maps to false here.
            if (expenseInfo == null)
                return false;
            else
                return true;
        }

        public bool CreateNewExpenseTemplateFromExisting(int expenseID, LoginInfo LoginUser)
        {
            ExpenseInfo expenseInfo = new ExpenseInfo();

            // Both parts are read for the logged-in user. A null from either stops the copy before
            // anything is written.
            expenseInfo.Header = getExpenseHeader(expenseID, LoginUser);
            expenseInfo.Details = getExpenseItems(expenseID, LoginUser, null);

            if (expenseInfo.Header == null | expenseInfo.Details == null)
                return false;

            return CreateNewExpenseTemplate(expenseInfo, LoginUser);
        }

        public ExpenseMain SaveExpenseMain(ExpenseMain expenseHeader, int company_id, int person_id,
                                           string langugage, bool asTemplate = false)
        {
            // Finds the header by company and id and updates it, or adds a new one when none
            // matches. Dates arrive as strings in the client format dd/MM/yyyy converted to the
            // server format, and are parsed before storing.
            try
            {
                // Get Server Date
                var serverDateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
                // Get update type (update or add)
                var sqlReturn = "update";

                // Define object
                EntityModels.expense expense = db.expense.Where(eh => eh.company_id == company_id && eh.expense_id == expenseHeader.expense_id).FirstOrDefault();

                if (expense == null)
                {
                    expense = new EntityModels.expense();
                    sqlReturn = "add";
                }

                expense.category_id = expenseHeader.category_id;
                expense.comments = expenseHeader.comments;
                expense.company_id = company_id;
                expense.description = expenseHeader.description;

                DateTime convDate_startDate = languagefunctions.parseDate(expenseHeader.startdate, serverDateFormat);

                DateTime convDate_endDate = languagefunctions.parseDate(expenseHeader.enddate, serverDateFormat);

                expense.startdate = convDate_startDate;
                expense.enddate = convDate_endDate;

                expense.is_away = expenseHeader.is_away;

                // A template always gets status 1, on both the row and the caller's header.
                // Otherwise the status is stored as sent.
                if (asTemplate)
                    expense.status = expenseHeader.status = 1;       // Template Expense
                else
                    expense.status = expenseHeader.status;

                // The folder is derived from the status, so the two always move together.
                expense.folder = getExpenseFolderFromStatus(expense.status);

                expense.title = expenseHeader.title;

                expense.total_expense_value = expenseHeader.total_expense_value;
                expense.total_approved_value = expenseHeader.total_approved_value;

                expense.last_update = DateTime.Now;
                expense.last_time = DateTime.Now.TimeOfDay;
                // last_user records the caller. person_id is set only on add, so on later updates
                // it stays the report's owner.
                expense.last_user = person_id;

                // if Mileage Finalized
                expense.mileage_finalized = expenseHeader.mileage_finalized;

                // On add, a non-template report is forced to Incomplete whatever status was sent,
                // and the approved total is set equal to the claimed total. The folder is derived
                // again because the status may have just changed.
                if (sqlReturn == "add")
                {
                    // expense_draft = 10
                    if (!asTemplate)
                        expense.status = expenseHeader.status = (int)expenseStatus.Incomplete;  // As a Draft

                    // identify person into person
                    expense.person_id = person_id;

                    // Set total_approved_value = total_expense_value for Add's
                    expense.total_approved_value = expense.total_expense_value;

                    expense.folder = getExpenseFolderFromStatus(expense.status);

                    //Identify creation
                    expense.create_date = DateTime.Now;
                    expense.create_time = DateTime.Now.TimeOfDay;
                    expense.create_user = person_id;

                    db.expense.Add(expense);
                }

                // Save Changes
                db.SaveChanges();

                // OK: Generate Mileage Entries
                generateExpenseMileageEntries(person_id, company_id, expense);

                // SaveChanges above fills expense_id for a new row, which is why mileage
                // generation and this copy back come after it. person_id is the stored owner,
                // which SaveExpense uses as the owner of the items.
                expenseHeader.expense_id = expense.expense_id;
                expenseHeader.person_id = expense.person_id;

                // Abstracts
                expenseHeader.status_descr = getExpenseStatusDescription(expenseHeader.status, langugage);

                return expenseHeader;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:SaveExpenseMain", "");
                return null;
            }
        }

        public ExpenseItem SaveExpenseItem(ExpenseItem expenseItem, int company_id, int person_id,
                                           int assigned_person_id, int license)
        {
            // person_id is the user doing the save and assigned_person_id is the report's owner.
            // The owner and the owner's location are written only when the item is new.
            try
            {
                // Get Location
                var personManager = new PersonManager(db);
                // Looked up on every call, but used only when the item is added.
                var location = personManager.getPersonLocationId(assigned_person_id, company_id);

                // Get Server Date
                var serverDateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
                // Get update type (update or add)
                var sqlReturn = "update";
                // Validate License Type
                var hasFullLicense = false;

                // Only license 1 counts as full. Any other value keeps the stored is_locked and
                // is_hidden on update and sets both to false on add.
                if (license == 1)
                    hasFullLicense = true;

                // Define object
                EntityModels.expense_item expenseEntry = db.expense_item.Where(ei => ei.company_id == company_id && ei.expense_id == expenseItem.expense_id && ei.expense_item_id == expenseItem.expense_item_id).FirstOrDefault();

                // Company, report id and item id must all match, so an item id sent under another
                // report is added as a new row.
                if (expenseEntry == null)
                {
                    expenseEntry = new EntityModels.expense_item();
                    sqlReturn = "add";
                }

                expenseEntry.comments = expenseItem.comments;
                expenseEntry.company_id = company_id;
                expenseEntry.description = expenseItem.description;
                expenseEntry.expense_amount = expenseItem.expense_amount;
                expenseEntry.expense_amount_approved = expenseItem.expense_amount_approved;

                DateTime convDate_startDate = languagefunctions.parseDate(expenseItem.expense_date, serverDateFormat);

                expenseEntry.expense_date = convDate_startDate;
                expenseEntry.expense_id = expenseItem.expense_id;
                expenseEntry.group_a = expenseItem.group_a;
                expenseEntry.group_b = expenseItem.group_b;
                expenseEntry.group_c = expenseItem.group_c;
                expenseEntry.internal_supplier_id = expenseItem.internal_supplier_id;
                expenseEntry.invoice_code = expenseItem.invoice_code;
                expenseEntry.invoice_number = expenseItem.invoice_number;

                expenseEntry.is_away = expenseItem.is_away;

                if (hasFullLicense)
                {
                    expenseEntry.is_locked = expenseItem.is_locked;
                    expenseEntry.is_hidden = expenseItem.is_hidden;
                }

                expenseEntry.is_accountable = expenseItem.is_accountable;
                expenseEntry.payment_type = expenseItem.payment_type;
                expenseEntry.status = expenseItem.status;
                expenseEntry.supplier_description = expenseItem.supplier_description;
                expenseEntry.type_id = expenseItem.type_id;
                expenseEntry.tax_category = expenseItem.tax_category;
                expenseEntry.fuel_liters = expenseItem.fuel_liters;
                expenseEntry.fuel_kilometers = expenseItem.fuel_kilometers;
                expenseEntry.fuel_vehicle = expenseItem.fuel_vehicle;

                expenseEntry.last_update = DateTime.Now;
                expenseEntry.last_time = DateTime.Now.TimeOfDay;
                expenseEntry.last_user = person_id;

                expenseEntry.voucher_type = expenseItem.voucher_type;

                if (sqlReturn == "add")
                {
                    // identify person into person
                    expenseEntry.person_id = assigned_person_id;
                    // identify person location
                    expenseEntry.person_location = location;

                    if (!hasFullLicense)
                    {
                        expenseEntry.is_locked = false;
                        expenseEntry.is_hidden = false;
                    }

                    //Identify creation
                    expenseEntry.create_date = DateTime.Now;
                    expenseEntry.create_time = DateTime.Now.TimeOfDay;
                    expenseEntry.create_user = person_id;

                    db.expense_item.Add(expenseEntry);
                }

                // Save Changes
                db.SaveChanges();
                // Get Ids
                expenseItem.expense_item_id = expenseEntry.expense_item_id;

                // The same object comes back with expense_item_id filled in by SaveChanges, so new
                // items carry their database ids afterwards.
                return expenseItem;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:SaveExpenseItem", "");
                return null;
            }
        }

        public ExpenseInfo loadExpenseTemplate(int expenseID, LoginInfo LoginUser)
        {
            // Builds an unsaved copy of a stored report: ids are cleared so a later save adds new
            // rows, status is 0, and the dates are moved to start today.
            try
            {
                ExpenseInfo retExpense = getExpenseInfo(expenseID, LoginUser);
                // Read only for its dates. If no row matches, this is null, the interval step
                // throws, and the catch returns null.
                var dateSaved = db.expense.Where(e => e.company_id == LoginUser.company && e.expense_id == expenseID).FirstOrDefault();

                retExpense.Header.expense_id = 0;
                retExpense.Header.status = 0;

                foreach (var det in retExpense.Details)
                {
                    det.expense_id = 0;
                    det.expense_item_id = 0;
                }
                // Recalculate Start Dates
                // Get Server Date
                var uiDateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");

                //1. Calculate Time Interval
                var timeinterval = dateSaved.enddate.Subtract(dateSaved.startdate);

                //2. Set StartDate as Current Date (new expense)
                DateTime startDate = DateTime.Now;

                //3. Get EndDate as Start date (new expense) PLUS TimeInterval
                DateTime endDate = startDate.Add(timeinterval);


                // The stored span is kept: a report stored from the 1st to the 5th of a month has
                // a four-day interval, so the copy runs from today to four days later. Both dates
                // are formatted into the same string format that SaveExpenseMain parses.
                retExpense.Header.startdate = languagefunctions.formatDate(startDate, uiDateFormat);
                retExpense.Header.enddate = languagefunctions.formatDate(endDate, uiDateFormat);

                foreach (var det in retExpense.Details)
                {
                    // Every item takes the new start date, so the original spread of item dates
                    // within the report is not kept.
                    det.expense_date = retExpense.Header.startdate;
                }

                if (retExpense == null)
                    return null;

                return retExpense;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:loadExpenseTemplate", "");
                return null;
            }
        }
    }
}
