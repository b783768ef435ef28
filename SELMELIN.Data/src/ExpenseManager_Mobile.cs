/*
 * Mobile data calls on the expense manager read and write expense claims, their lines, mileage
 * entries and approval state through the shared db context, and shape the rows into view models
 * for the app. Saving and submitting build an ExpenseInfo from the app's ExpenseVM and send lines
 * marked deleted to DeleteExpenseItem. They hand the other lines to SaveExpense or SubmitExpense,
 * store mileage (and attachments on save), then reread the claim through Mobile_GetExpenseDetail
 * so the app gets the stored state. Approval calls key on the person's expense role and on
 * expense_approval_responses, and the count and detail calls read those response rows to pick
 * Pending, Approved or Disapproved. Most methods catch every exception, log it through
 * ErrorHandler and return 0, false or null; the two translation lookups and
 * Mobile_GetApprovalDetailsVM have no such catch.
 */
using SELMELIN.Data.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using SELMELIN.POCOs;
using System.Web;
using SELMELIN.Data.EntityModels;
using SELMELIN.Utilities;
using SELMELIN.Data.Mobile.Objects;
using Npgsql;
using Dapper;
using System.Data.Common;


namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        /// <summary>
        /// Counts the claims in one approval folder for the person's expense role in the company,
        /// narrowing step by step: approval-required claims, then those with a detail row for the
        /// role, then the loaded claims matched in memory against this person's responses.
        /// </summary>
        public int Mobile_GetExpenseApprovalsCount(int person_id, int company_id, string folder)
        {
            try
            {
                // FirstOrDefault yields 0 when the person has no role row in the company, so such
                // a person sees 0 in every folder. With several rows, only the first one's role is
                // used.
                int role_id = db.expense_roles_people.Where(t => t.person_id == person_id && t.company_id == company_id).Select(t => t.role_id).FirstOrDefault();
                if (role_id == 0)
                {
                    return 0;
                }

                // Claims of the company whose approval row says approval is required; the list
                // feeds both the detail filter and the response query below.
                List<int> expense_ids = db.expense_approval.Where(ap => ap.approvalrequired == true && ap.company_id == company_id).Select(ap => ap.expense_id).ToList();
                // Keeps claims where this role has a detail row with approved >= 1. An id can
                // repeat when a claim has several such rows, but the next query loads each claim
                // once, so repeats do not raise the counts.
                List<int> expense_approval_ids = db.expense_approval_details.Where(p => expense_ids.Contains(p.expense_id) && p.role_id == role_id && p.approved >= 1).Select(p => p.expense_id).ToList();

                List<expense> expenses = db.expense.Where(p => expense_approval_ids.Contains(p.expense_id)).ToList();

                // Responses given by this person under this role. They are filtered by the wider
                // expense_ids list; matching against the loaded claims happens in memory below.
                List<expense_approval_responses> responses = db.expense_approval_responses.Where(r => expense_ids.Contains(r.expense_id) 
                    && r.person_id == person_id 
                    && r.role_id == role_id).ToList();

                // Folder names are compared exactly, so "pending" or any other value falls through
                // to 0. Pending needs FinancialReview status and no response from this person.
                if (folder == "Pending")
                {
                    return expenses.Where(p => p.status == (int)expenseStatus.FinancialReview && responses.FirstOrDefault(r => r.expense_id == p.expense_id) == null).Count();
                }
                if (folder == "Approved")
                {
                    // Approved and Disapproved ignore the claim's status and look only at the
                    // first response found per claim. Example: loaded claims 5, 6 and 7, where 5
                    // is in FinancialReview with no response, 6 has a response with approved true
                    // and 7 one with approved false, give 1 for each of the three folders.
                    return expenses.Where(p => responses.FirstOrDefault(r => r.expense_id == p.expense_id) != null && responses.FirstOrDefault(r => r.expense_id == p.expense_id).approved == true).Count();
                }
                if (folder == "Disapproved")
                {
                    return expenses.Where(p => responses.FirstOrDefault(r => r.expense_id == p.expense_id) != null && responses.FirstOrDefault(r => r.expense_id == p.expense_id).approved == false).Count();
                }
                return 0;
            }
            catch (Exception s)
            {
                // A failure is logged and reported as 0, the same value as an empty folder.
                ErrorHandler.ErrorLog(s.Message, "Data:ExpenseManager:Mobile_GetExpenseApprovalsCount", "");
                return 0;
            }

        }
      
        /// <summary>
        /// Pairs the claim header with its lines for the approver. There is no try block here; each
        /// helper returns null on its own error, so one member can be null while the other is
        /// filled.
        /// </summary>
        public ExpenseApprovalVM Mobile_GetApprovalDetailsVM(int person_id, int expense_id)
        {
            ExpenseApprovalVM vm = new ExpenseApprovalVM()
            {
                approval = Mobile_GetExpenseApprovalDetails(person_id, expense_id),
                items = Mobile_GetExpenseItems(expense_id)
            };
            return vm;
        }

        public bool Mobile_CustomGroupNamesUsed(int company_id, string group)
        {
            try
            {
                bool used = false;
                // Only the exact lowercase keys are handled; any other group string leaves used
                // false.
                switch (group)
                {
                    case "groupa":
                        {
                            // True when the company has at least one row in that group table; the
                            // rows are not filtered any further.
                            used = db.expense_item_group_a.Where(g => g.company_id == company_id).Count() > 0;
                            break;
                        }
                    case "groupb":
                        {
                            used = db.expense_item_group_b.Where(g => g.company_id == company_id).Count() > 0;
                            break;
                        }
                    case "groupc":
                        {
                            used = db.expense_item_group_c.Where(g => g.company_id == company_id).Count() > 0;
                            break;
                        }
                }
                return used;
            }
            catch (Exception s)
            {
                ErrorHandler.ErrorLog(s.Message, "Data:ExpenseManager:Mobile_CustomGroupNamesUsed", "company:" + company_id + ",group:" + group);
                return false;
            }
        }

        public string Mobile_GetCustomGroupName(int company_id, string group)
        {
            try
            {
                string title = string.Empty;
                // Takes the first titles row of the company; the switch below picks one of its
                // three columns.
                expense_item_group_titles names = db.expense_item_group_titles.Where(p => p.company_id == company_id).FirstOrDefault();
                if( names == null )
                {
                    // With no titles row the result is an empty string; an unknown group key also
                    // leaves title empty.
                    return string.Empty;
                }
                switch (group)
                {
                    case "groupa":
                        {
                            title = names.group_title_a;
                            break;
                        }
                    case "groupb":
                        {
                            title = names.group_title_b;
                            break;
                        }
                    case "groupc":
                        {
                            title = names.group_title_c;
                            break;
                        }
                }
                return title;
            }
            catch (Exception s)
            {
                ErrorHandler.ErrorLog(s.Message, "Data:ExpenseManager:Mobile_GetCustomGroupName", "");
                // An error gives null rather than an empty string, so a caller can tell a failure
                // from a missing title.
                return null;
            }
        }

        /// <summary>
        /// Submits a claim sent from the app: maps the view model to header and lines, deletes the
        /// lines marked deleted, calls SubmitExpense, saves the mileage and returns the claim as
        /// stored. Any failed step, or an exception, yields null.
        /// </summary>
        public ExpenseVM Mobile_SubmitExpense(ExpenseVM expense, int person_id, string username, int license)
        {
            try
            {
                // Every date on the header and lines is formatted with the server form of the
                // fixed "dd/MM/yyyy" pattern, whatever expense.language holds.
                string compDateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");

                //Set up ExpenseMain object
                ExpenseMain main = new ExpenseMain
                {
                    category_id = expense.expense_details.category_id,
                    comments = expense.expense_details.comments,
                    company_id = expense.expense_details.company_id,
                    description = expense.expense_details.description,
                    enddate = languagefunctions.formatDate(expense.expense_details.enddate, compDateFormat),
                    expense_id = expense.expense_details.expense_id,
                    folder = expense.expense_details.folder,
                    is_away = expense.expense_details.is_away,
                    person_id = person_id,
                    startdate = languagefunctions.formatDate(expense.expense_details.startdate, compDateFormat),
                    status = expense.expense_details.status,
                    status_descr = expense.expense_details.statusStr,
                    title = expense.expense_details.title,
                    total_approved_value = expense.expense_details.total_approved_value,
                    total_expense_value = expense.expense_details.total_expense_value
                };
                // Only lines with deleted == false are mapped; each takes the caller's person_id
                // instead of the line's own, and baseTypeCode is always blank.
                List<ExpenseItem> itemList;

                //Check for deleted items
                foreach (ExpenseItemVM item in expense.expense_items.Where(t => t.deleted == true))
                {
                    // Lines marked deleted go to DeleteExpenseItem before anything else and are
                    // left out of itemList. Nothing in this method reverses these calls when
                    // submission or the mileage save fails afterwards.
                    DeleteExpenseItem(item.expense_item_id);
                }

                //Check expense items
                itemList = expense.expense_items.Where(t => t.deleted == false).Select(item => new ExpenseItem
                {
                    expense_item_id = item.expense_item_id,
                    comments = item.comments,
                    company_id = item.company_id,
                    description = item.description,
                    expense_amount = item.expense_amount,
                    expense_amount_approved = item.expense_amount_approved,
                    expense_date = languagefunctions.formatDate(item.expense_date, compDateFormat),
                    expense_id = item.expense_id,
                    group_a = item.group_a,
                    group_b = item.group_b,
                    group_c = item.group_c,
                    internal_supplier_id = item.internal_supplier_id,
                    invoice_code = item.invoice_code,
                    invoice_number = item.invoice_number,
                    is_away = item.is_away,
                    payment_type = item.payment_type,
                    person_id = person_id,
                    status = item.status,
                    type_id = item.type_id,
                    fuel_kilometers = item.fuel_kilometers,
                    fuel_liters = item.fuel_liters,
                    baseTypeCode = "",
                    supplier_description = item.internal_supplier,
                    tax_category = item.tax_category,
                    is_accountable = item.is_accountable,
                    is_locked = item.is_locked,
                    fuel_vehicle = item.fuel_vehicle,
                    voucher_type = item.voucher_type
                }).ToList();

                // Header and remaining lines travel together as one ExpenseInfo.
                ExpenseInfo info = new ExpenseInfo
                {
                    Header = main,
                    Details = itemList
                };

                // The company and language passed here come from the top level of the view model,
                // while the header's company_id comes from expense_details.
                if (SubmitExpense(info, expense.company_id, person_id, expense.language,username,license).success)
                {
                    // The id is read from info.Header after the call, so for a new claim it is
                    // whatever SubmitExpense leaves in the header it was given. Mileage is saved
                    // only after a successful submit; this path stores no attachments.
                    if (Mobile_SaveMileage(person_id, info.Header.expense_id, expense.expense_mileage))
                    {
                        // Rereading returns the claim as the database now holds it, not the object
                        // the app sent.
                        return Mobile_GetExpenseDetail(info.Header.expense_id, person_id);
                    }
                    else
                    {
                        // Null here and in the branch below look the same to the caller, who
                        // cannot tell whether the submit or the mileage step failed.
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            catch (Exception s)
            {
                ErrorHandler.ErrorLog(s.Message, "Data:ExpenseManager:Mobile_SubmitExpense", "");
                return null;
            }
        }

        /// <summary>
        /// Saves a claim without submitting it. The mapping matches Mobile_SubmitExpense except
        /// that both header totals are sent as zero. After SaveExpense, mileage and then
        /// attachments are stored, and each step runs only when the one before succeeded.
        /// </summary>
        public ExpenseVM Mobile_SaveExpense(ExpenseVM expense, int person_id, string username, int license)
        {
            try
            {
                string compDateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");

                //Set up ExpenseMain object
                ExpenseMain main = new ExpenseMain
                {
                    category_id = expense.expense_details.category_id,
                    comments = expense.expense_details.comments,
                    company_id = expense.expense_details.company_id,
                    description = expense.expense_details.description,
                    enddate = languagefunctions.formatDate(expense.expense_details.enddate, compDateFormat),
                    expense_id = expense.expense_details.expense_id,
                    folder = expense.expense_details.folder,
                    is_away = expense.expense_details.is_away,
                    person_id = person_id,
                    startdate = languagefunctions.formatDate(expense.expense_details.startdate, compDateFormat),
                    status = expense.expense_details.status,
                    status_descr = expense.expense_details.statusStr,
                    title = expense.expense_details.title,
                    total_approved_value = 0.0m,
                    total_expense_value = 0.0m
                };

                List<ExpenseItem> itemList;

                // As on submit, deleted lines are removed first and kept out of the saved list,
                // and a later failure does not bring them back.
                foreach(ExpenseItemVM item in expense.expense_items.Where(t => t.deleted == true))
                {
                    DeleteExpenseItem(item.expense_item_id);
                }

                //Check expense items
                itemList = expense.expense_items.Where(t => t.deleted == false).Select(item => new ExpenseItem
                {
                    expense_item_id = item.expense_item_id,
                    comments = item.comments,
                    company_id = item.company_id,
                    description = item.description,
                    expense_amount = item.expense_amount,
                    expense_amount_approved = item.expense_amount_approved,
                    expense_date = languagefunctions.formatDate(item.expense_date, compDateFormat),
                    expense_id = item.expense_id,
                    group_a = item.group_a,
                    group_b = item.group_b,
                    group_c = item.group_c,
                    internal_supplier_id = item.internal_supplier_id,
                    invoice_code = item.invoice_code,
                    invoice_number = item.invoice_number,
                    is_away = item.is_away,
                    payment_type = item.payment_type,
                    person_id = person_id,
                    status = item.status,
                    type_id = item.type_id,
                    fuel_kilometers = item.fuel_kilometers,
                    fuel_liters = item.fuel_liters,
                    baseTypeCode = "",
                    supplier_description = item.internal_supplier,
                    tax_category = item.tax_category,
                    is_accountable = item.is_accountable,
                    is_locked = item.is_locked,
                    fuel_vehicle = item.fuel_vehicle,
                    voucher_type = item.voucher_type
                }).ToList();

                ExpenseInfo info = new ExpenseInfo
                {
                    Header = main,
                    Details = itemList
                };

                // The id for the following steps comes from the ExpenseInfo that SaveExpense
                // returns, not from the one passed in; a null result ends the method with null.
                ExpenseInfo savedInfo = SaveExpense(info, expense.company_id, person_id, expense.language, license, false);
                if (savedInfo != null)
                {
                    // A failure in the mileage or attachment step returns null even though the
                    // claim itself was already saved by SaveExpense.
                    if (Mobile_SaveMileage(person_id, savedInfo.Header.expense_id, expense.expense_mileage))
                    {
                        // Attachments are stored only when the mileage save returned true.
                        if (Mobile_SaveExpenseItemAttachments(person_id, savedInfo.Header.expense_id, expense.expense_attachments))
                        {
                            return Mobile_GetExpenseDetail(savedInfo.Header.expense_id, person_id);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            catch (Exception s)
            {
                ErrorHandler.ErrorLog(s.Message, "Data:ExpenseManager:Mobile_SaveExpense", "");
                return null;
            }
        }

        /// <summary>
        /// An inner join, so a folder without a translation is left out, and there is one item per
        /// translation row: a folder named in three languages gives three items. ID and
        /// item_translation_code are fixed at 0. There is no try block, so database errors reach
        /// the caller.
        /// </summary>
        public List<TranslationItem> Mobile_GetExpenseFoldersTranslations()
        {
            List<TranslationItem> folders =
                db.sys_expense_folder.Join(db.sys_expense_folder_translation, f => f.folder_id, tr => tr.folder_id, (f, tr) => new TranslationItem
            {
                ID = 0,
                item_id = tr.folder_id,
                item_translation_code = 0,
                langugage = tr.language,
                translation = tr.folder_name
            }).ToList();

            return folders;
        }

        /// <summary>
        /// Same shape as the folder translations, joined on status_id: one item per translated
        /// status name, untranslated statuses left out.
        /// </summary>
        public List<TranslationItem> Mobile_GetExpenseStatusesTranslations()
        {
            List<TranslationItem> statuses =
                db.sys_expense_status.Join(db.sys_expense_status_translation, f => f.status_id, tr => tr.status_id, (f, tr) => new TranslationItem
                {
                    ID = 0,
                    item_id = tr.status_id,
                    item_translation_code = 0,
                    langugage = tr.language,
                    translation = tr.status_name
                }).ToList();

            return statuses;
        }

        public List<ExpenseMileageVM> Mobile_GetExpenseMileage(int expense_id)
        {
            try
            {
                // Entries come back sorted by date with ID fixed at 0; a claim without mileage
                // gives an empty list, and null only follows an error.
                return db.expense_mileage.Where(m => m.expense_id == expense_id).OrderBy(m => m.mileage_date).Select(m => new ExpenseMileageVM
                {
                    ID = 0,
                    comments = m.comments,
                    company_id = m.company_id,
                    end_mileage = m.end_mileage,
                    entry_id = m.entry_id,
                    expense_id = m.expense_id,
                    mileage_date = m.mileage_date,
                    personal_distance = m.personal_distance,
                    start_mileage = m.start_mileage,
                    vehicle_id = m.vehicle_id,
                    work_distance = m.work_distance
                }).ToList();                

            }
            catch (Exception s)
            {
                ErrorHandler.ErrorLog(s.Message, "Data:SearchEngine:Mobile_GetExpenseMileage", "expense_id" + expense_id);
                return null;
            }
        }


        /// <summary>
        /// Writes mileage entries into a claim, one row per date: an entry whose date already has a
        /// row updates it, any other adds a new row, and all changes are saved at the end. True on
        /// success, false on any exception.
        /// </summary>
        public bool Mobile_SaveMileage(int person_id, int expense_id, List<ExpenseMileageVM> data)
        {
            try
            {
                // A null list throws inside the try, so the method logs it and returns false; an
                // empty list saves nothing and returns true.
                foreach (ExpenseMileageVM item in data)
                {

                    // Existing rows are matched on the claim and the date part of the incoming
                    // value. Rows for dates that are absent from data are left as they are.
                    expense_mileage exm = db.expense_mileage.Where(m => m.expense_id == expense_id && m.mileage_date == item.mileage_date.Date).FirstOrDefault();
                    if (exm != null)
                    {
                        exm.start_mileage = item.start_mileage;
                        exm.end_mileage = item.end_mileage;
                        exm.personal_distance = item.personal_distance;
                        exm.work_distance = item.work_distance;
                        exm.comments = item.comments == null ? "" : item.comments;
                        exm.vehicle_id = item.vehicle_id;
                        // An update refreshes only the last-change stamps; the create fields keep
                        // their first values.
                        exm.last_update = System.DateTime.Now;
                        exm.last_time = System.DateTime.Now.TimeOfDay;
                        exm.last_user = person_id;

                    }
                    else
                    {
                        // The company of a new row is taken from the claim, not from the incoming
                        // entry.
                        expense ex = db.expense.Where(x => x.expense_id == expense_id).FirstOrDefault();
                        exm = new expense_mileage();
                        exm.expense_id = expense_id;
                        exm.company_id = ex.company_id;
                        exm.start_mileage = item.start_mileage;
                        exm.end_mileage = item.end_mileage;
                        // A new row stores mileage_date as sent, including any time part, while
                        // the lookup above compares with the date part only.
                        exm.mileage_date = item.mileage_date;
                        exm.personal_distance = item.personal_distance;
                        exm.work_distance = item.work_distance;
                        exm.comments = item.comments == null ? "" : item.comments;
                        exm.vehicle_id = item.vehicle_id;
                        // One timestamp feeds both the create and last-update fields, so on a new
                        // row they are equal.
                        System.DateTime date = System.DateTime.Now;

                        exm.create_date = date;
                        exm.create_time = date.TimeOfDay;
                        exm.create_user = person_id;
                        exm.last_update = date;
                        exm.last_time = date.TimeOfDay;
                        exm.last_user = person_id;
                        // Add only tracks the row. Two entries with the same date in one call each
                        // query the database before SaveChanges, so the second does not see the
                        // first's unsaved row and both are added.
                        db.expense_mileage.Add(exm);
                    }
                }
                // One SaveChanges commits every update and insert of this call together.
                db.SaveChanges();
                return true;
            }
            catch(Exception d)
            {
                ErrorHandler.ErrorLog(d.Message, "Data:ExpenseManager:Mobile_SaveMileage", "");
                return false;
            }
        }

        /// <summary>
        /// Active item types of the company. A person with an expense role gets only the types
        /// assigned to that role; a person without one gets them all. Returns null on error.
        /// </summary>
        public List<ExpenseItemTypeVM> Mobile_GetExpenseItemTypes(int person_id, int company_id)
        {
            try
            {
                // 0 means the person has no expense role in this company, which turns off the role
                // filter below.
                int role_id = db.expense_roles_people.Where(r => r.person_id == person_id && r.company_id == company_id).Select(r => r.role_id).FirstOrDefault();

                var types = db.expense_item_type.Where(t => t.company_id == company_id && t.active == true);
                if (role_id != 0)
                {
                    // The role filter runs as an Any subquery inside the same database query; a
                    // type with no link to the role is excluded.
                    types = types.Where(t => db.expense_role_item_type.Any(rt => rt.type_id == t.type_id && rt.role_id == role_id && rt.company_id == company_id));
                }

                // Base types are loaded into memory once, so each type can look up its base code
                // without another query.
                List<sys_expense_item_base_type> baseTypes = getExpenseItemBaseTypes();

                // ToList before Select makes the projection run in memory, which is what allows
                // the lookup into the baseTypes list. base_type_code is null when no base type
                // matches, and amount is always 0.
                return types.OrderBy(t => t.description).ToList().Select(t => new ExpenseItemTypeVM
                {
                    ID = 0,
                    type_id = t.type_id,
                    company_id = t.company_id,
                    code = t.code,
                    description = t.description,
                    comments = t.comments,
                    amount = 0,
                    active = t.active,
                    base_type_id = t.base_type_id,
                    base_type_code = baseTypes.Where(b => b.type_id == t.base_type_id).Select(b => b.code).FirstOrDefault(),
                    is_away = t.is_away,
                    company_internal_supplier_category_id = t.company_internal_supplier_category_id,
                    tax_category_id = t.tax_category_id,
                    payment_type_id = t.payment_type_id,
                    price_limit = t.price_limit,
                    price_limit_action = t.price_limit_action
                }).ToList();
            }
            catch (Exception s)
            {
                ErrorHandler.ErrorLog(s.Message, "Data:ExpenseManager:Mobile_GetExpenseItemTypes", "person:" + person_id + ", company:" + company_id);
                return null;
            }
        }

        /// <summary>
        /// A person's own claim with its lines, mileage and attachments, as the app syncs it.
        /// Returns null when the claim is not the person's, or on error.
        /// </summary>
        public ExpenseVM Mobile_GetExpenseDetail(int expense_id, int person_id)
        {
            try
            {
                // Filtering on person_id as well as expense_id restricts the result to the owner's
                // own claim.
                expense e = db.expense.Where(x => x.expense_id == expense_id && x.person_id == person_id).FirstOrDefault();
                if (e == null)
                {
                    return null;
                }

                person requestor = db.person.Where(p => p.person_id == e.person_id).FirstOrDefault();
                // LastOrDefault runs in memory after ToList. With no OrderBy, last means the last
                // row in the order the database returns; its date and comments fill the approval
                // fields, and both are null when the claim has no response.
                expense_approval_responses lastResponse = db.expense_approval_responses.Where(r => r.expense_id == expense_id).ToList().LastOrDefault();

                ExpenseVM vm = new ExpenseVM();
                vm.company_id = e.company_id;
                // Status labels map 10 to Open, 20 to Pending, 30 to Approved, and every other
                // value, 0 or 40 included, to Rejected. Folders map 10 to Open, 20 to Pending and
                // anything else to Closed. synced is set true because the data comes straight from
                // the server.
                vm.expense_details = new ExpenseDetails
                {
                    ID = 0,
                    expense_id = e.expense_id,
                    company_id = e.company_id,
                    person_id = e.person_id,
                    requestor = requestor != null ? requestor.first_name + " " + requestor.last_name : string.Empty,
                    category_id = e.category_id,
                    categoryStr = GetExpenseCategoryName(e.category_id),
                    status = e.status,
                    statusStr = e.status == 10 ? "Open" : e.status == 20 ? "Pending" : e.status == 30 ? "Approved" : "Rejected",
                    folder = e.folder,
                    folderStr = e.folder == 10 ? "Open" : e.folder == 20 ? "Pending" : "Closed",
                    title = e.title,
                    description = e.description,
                    comments = e.comments,
                    startdate = e.startdate,
                    enddate = e.enddate,
                    is_away = e.is_away,
                    synced = true,
                    approval_date = lastResponse != null ? lastResponse.approval_date : null,
                    approval_comments = lastResponse != null ? lastResponse.comments : null,
                    total_expense_value = e.total_expense_value,
                    total_approved_value = e.total_approved_value,
                    deleted = false,
                    mileage_finalized = e.mileage_finalized
                };

                // Type, payment and tax lists are loaded once per claim and matched in memory for
                // each line; a line without a match gets a null text.
                List<expense_item_type> types = getExpenseItemTypes(e.company_id);
                List<expense_payment_type> payments = db.expense_payment_type.Where(t => t.company_id == e.company_id).ToList();
                List<company_tax_category> taxes = db.company_tax_category.Where(t => t.company_id == e.company_id).ToList();

                // Lines are added in date order, and each line's attachments are appended right
                // after it is read, so expense_attachments follows the same line order.
                foreach (expense_item i in db.expense_item.Where(x => x.expense_id == expense_id).OrderBy(x => x.expense_date).ToList())
                {
                    vm.expense_items.Add(new ExpenseItemVM
                    {
                        ID = 0,
                        expense_item_id = i.expense_item_id,
                        expense_id = i.expense_id,
                        expense_mobile_id = 0,
                        company_id = i.company_id,
                        person_id = i.person_id,
                        status = i.status,
                        type_id = i.type_id,
                        typeStr = types.Where(t => t.type_id == i.type_id).Select(t => t.description).FirstOrDefault(),
                        internal_supplier_id = i.internal_supplier_id,
                        internal_supplier = i.supplier_description,
                        description = i.description,
                        comments = i.comments,
                        expense_amount = i.expense_amount,
                        invoice_code = i.invoice_code,
                        invoice_number = i.invoice_number,
                        group_a = i.group_a,
                        group_b = i.group_b,
                        group_c = i.group_c,
                        expense_date = i.expense_date,
                        is_away = i.is_away,
                        payment_type = i.payment_type,
                        payment_typeStr = payments.Where(t => t.type_id == i.payment_type).Select(t => t.description).FirstOrDefault(),
                        expense_amount_approved = i.expense_amount_approved,
                        tax_category = i.tax_category,
                        tax_categoryStr = taxes.Where(t => t.category_id == i.tax_category).Select(t => t.description).FirstOrDefault(),
                        fuel_liters = i.fuel_liters,
                        fuel_kilometers = i.fuel_kilometers,
                        is_locked = i.is_locked,
                        is_accountable = i.is_accountable,
                        is_hidden = i.is_hidden,
                        deleted = false,
                        fuel_vehicle = i.fuel_vehicle,
                        voucher_type = i.voucher_type
                    });
                    vm.expense_attachments.AddRange(Mobile_GetExpenseItemAttachments(i.expense_item_id));
                }

                // Mileage is read last; on its own error Mobile_GetExpenseMileage returns null,
                // which ends up in the view model instead of raising here.
                vm.expense_mileage = Mobile_GetExpenseMileage(expense_id);

                return vm;
            }
            catch (Exception s)
            {
                ErrorHandler.ErrorLog(s.Message, "Data:ExpenseManager:Mobile_GetExpenseDetail", "expense_id" + expense_id);
                return null;
            }
        }

        /// <summary>
        /// Header of a claim as its approver sees it, with the approver's own answer when given
        /// (folder Pending, Approved or Disapproved, as in the approvals lists). Null on error.
        /// </summary>
        private ExpenseApprovalDetails Mobile_GetExpenseApprovalDetails(int person_id, int expense_id)
        {
            try
            {
                // Takes the first response this person gave on the claim, under any role, unlike
                // the approval count, which also matches the role.
                var response = db.expense_approval_responses.Where(r => r.person_id == person_id && r.expense_id == expense_id).FirstOrDefault();

                // Unlike Mobile_GetExpenseDetail, the claim is read without checking who owns it.
                expense e = db.expense.Where(x => x.expense_id == expense_id).FirstOrDefault();
                person requestor = db.person.Where(p => p.person_id == e.person_id).FirstOrDefault();

                // reponse_person_id is 0 when the person has not answered. Approval date and
                // comments become empty strings then, not null as in Mobile_GetExpenseDetail.
                // Status labels use the same 10/20/30/other mapping.
                ExpenseApprovalDetails approval = new ExpenseApprovalDetails
                {
                    ID = 0,
                    expense_id = e.expense_id,
                    reponse_person_id = response != null ? response.person_id : 0,
                    company_id = e.company_id,
                    folder = response == null ? "Pending" : response.approved ? "Approved" : "Disapproved",
                    startdate = e.startdate,
                    enddate = e.enddate,
                    title = e.title,
                    description = e.description,
                    comments = e.comments,
                    expense_amount = e.total_expense_value,
                    requestor = requestor != null ? requestor.first_name + " " + requestor.last_name : string.Empty,
                    category = GetExpenseCategoryName(e.category_id),
                    status_id = e.status,
                    status = e.status == 10 ? "Open" : e.status == 20 ? "Pending" : e.status == 30 ? "Approved" : "Rejected",
                    is_away = e.is_away,
                    synced = true,
                    approval_date = response != null ? response.approval_date : string.Empty,
                    approval_comments = response != null ? response.comments : string.Empty,
                    total_expense_value = e.total_expense_value,
                    total_approved_value = e.total_approved_value
                };

                return approval;
            }
            catch (Exception s)
            {
                ErrorHandler.ErrorLog(s.Message, "Data:ExpenseManager:Mobile_GetExpenseApprovalDetails", "");
                return null;
            }
        }

        /// <summary>
        /// Lines of a claim under approval, with the type, payment and tax texts. Null on error.
        /// </summary>
        private List<ExpenseApprovalItem> Mobile_GetExpenseItems(int expense_id)
        {
            try
            {
                // Lines are read in date order, which is the order the approver sees them.
                List<expense_item> items = db.expense_item.Where(i => i.expense_id == expense_id).OrderBy(i => i.expense_date).ToList();
                // The company is taken from the first line. A claim without lines gives 0 here;
                // the lookups then run for company 0 and the result is an empty list.
                int company_id = items.Select(i => i.company_id).FirstOrDefault();

                // Lookup lists are loaded once and matched per line in memory; a missing match
                // leaves that text null.
                List<expense_item_type> types = getExpenseItemTypes(company_id);
                List<expense_payment_type> payments = db.expense_payment_type.Where(t => t.company_id == company_id).ToList();
                List<company_tax_category> taxes = db.company_tax_category.Where(t => t.company_id == company_id).ToList();

                return items.Select(i => new ExpenseApprovalItem
                {
                    ID = 0,
                    expense_id = i.expense_id,
                    description = i.description,
                    type = types.Where(t => t.type_id == i.type_id).Select(t => t.description).FirstOrDefault(),
                    payment = payments.Where(t => t.type_id == i.payment_type).Select(t => t.description).FirstOrDefault(),
                    date = i.expense_date,
                    amount = i.expense_amount,
                    approved_amount = i.expense_amount_approved,
                    tax_category = taxes.Where(t => t.category_id == i.tax_category).Select(t => t.description).FirstOrDefault(),
                    is_away = i.is_away,
                    is_accountable = i.is_accountable,
                    invoice_code = i.invoice_code,
                    invoice_number = i.invoice_number,
                    group_a = i.group_a,
                    group_b = i.group_b,
                    group_c = i.group_c,
                    comments = i.comments,
                    type_id = i.type_id,
                    fuel_liters = i.fuel_liters,
                    fuel_kilometers = i.fuel_kilometers,
                    internal_supplier_id = i.internal_supplier_id,
                    internal_supplier = i.supplier_description,
                    expense_item_id = i.expense_item_id,
                    company_id = i.company_id,
                    fuel_vehicle = i.fuel_vehicle,
                    voucher_type = i.voucher_type
                }).ToList();
            }
            catch (Exception s)
            {
                ErrorHandler.ErrorLog(s.Message, "Data:ExpenseManager:Mobile_GetExpenseItems", "expense_id" + expense_id);
                return null;
            }
        }
    }
}
