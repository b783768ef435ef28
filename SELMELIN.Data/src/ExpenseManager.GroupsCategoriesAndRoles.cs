/*
 * Maintains the company-scoped lookup data for expenses: the item-group tables A, B and C, one row
 * of group titles per company, expense categories, and expense roles with their hierarchy. Adds
 * take company_id from the logged-in user, and updates and deletes find their row by ID plus the
 * user's company, so an ID that belongs to another company matches nothing. The add-or-update
 * entry points route on whether the ID is 0, and the list versions call them once per item, each
 * with its own save. Every public method catches any exception, logs its message through
 * ErrorHandler, and returns null, false or 0 instead of throwing. The role queries find the user's
 * role, expand it through the database function expense_chart_children, and map the returned role
 * IDs back to people.
 */
using System;
using System.Collections.Generic;
using SELMELIN.Utilities;
using System.Linq;
using System.Linq.Expressions;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using System.Dynamic;
using System.ComponentModel.DataAnnotations;
using SELMELIN.Data;
using System.Data;
using System.Data.SqlClient;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        #region ExpenseItemGroupA

        /// <summary>
        /// Copies code, description, comments and active from the caller's object into a new row,
        /// takes company_id from LoginUser.company, stamps the create and last-change fields with
        /// the user's person_id, and marks the row deletable. After the save, the generated
        /// group_id is written back onto the caller's object, and that object is what gets
        /// returned. On any error the message is logged with the username and null is returned.
        /// </summary>
        public ExpenseItemGroup addExpenseItemGroupB(ExpenseItemGroup expItemGroup, LoginInfo LoginUser)
        {
            try
            {
                expense_item_group_b expItemGroupDB = new expense_item_group_b();

                expItemGroupDB.code = expItemGroup.code;
                expItemGroupDB.description = expItemGroup.description;
                expItemGroupDB.comments = expItemGroup.comments;
                expItemGroupDB.company_id = LoginUser.company;
                expItemGroupDB.active = expItemGroup.active;

                expItemGroupDB.create_user = LoginUser.person_id;
                // Each stamp reads DateTime.Now on its own, so the create and last-change values
                // can differ by a few ticks. The *_time fields keep only the time-of-day part.
                expItemGroupDB.create_date = System.DateTime.Now;
                expItemGroupDB.create_time = System.DateTime.Now.TimeOfDay;
                expItemGroupDB.last_user = LoginUser.person_id;
                expItemGroupDB.last_update = System.DateTime.Now;
                expItemGroupDB.last_time = System.DateTime.Now.TimeOfDay;
                // New groups start deletable. The delete methods return -1 for any row where this
                // flag is false.
                expItemGroupDB.can_delete = true;

                db.expense_item_group_b.Add(expItemGroupDB);
                db.SaveChanges();

                // The database fills group_id only during SaveChanges, so this copy has to come
                // after the save or it would carry the unsaved default.
                expItemGroup.group_id = expItemGroupDB.group_id;
                return expItemGroup;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:addExpenseItemGroupB", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Same steps as addExpenseItemGroupB, writing to the C table and logging under its own
        /// label.
        /// </summary>
        public ExpenseItemGroup addExpenseItemGroupC(ExpenseItemGroup expItemGroup, LoginInfo LoginUser)
        {
            try
            {
                expense_item_group_c expItemGroupDB = new expense_item_group_c();

                expItemGroupDB.code = expItemGroup.code;
                expItemGroupDB.description = expItemGroup.description;
                expItemGroupDB.comments = expItemGroup.comments;
                expItemGroupDB.company_id = LoginUser.company;
                expItemGroupDB.active = expItemGroup.active;

                expItemGroupDB.create_user = LoginUser.person_id;
                expItemGroupDB.create_date = System.DateTime.Now;
                expItemGroupDB.create_time = System.DateTime.Now.TimeOfDay;
                expItemGroupDB.last_user = LoginUser.person_id;
                expItemGroupDB.last_update = System.DateTime.Now;
                expItemGroupDB.last_time = System.DateTime.Now.TimeOfDay;
                expItemGroupDB.can_delete = true;

                db.expense_item_group_c.Add(expItemGroupDB);
                db.SaveChanges();

                expItemGroup.group_id = expItemGroupDB.group_id;
                return expItemGroup;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:addExpenseItemGroupC", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Finds the row by group_id and the user's company, then overwrites code, description,
        /// comments, active and the last-change stamps. The create fields and can_delete keep their
        /// stored values. The caller's object is returned as passed, so it does not carry the new
        /// timestamps. If no row matches, or any step fails, the method ends in its catch block,
        /// logs the group_id and returns null.
        /// </summary>
        public ExpenseItemGroup updateExpenseItemGroupA(ExpenseItemGroup expItemGroup, LoginInfo LoginUser)
        {
            try
            {

                // The company condition means a group_id from another company matches no row here.
                expense_item_group_a expItemGroupDB = db.expense_item_group_a.Where(o => o.group_id == expItemGroup.group_id && o.company_id == LoginUser.company).FirstOrDefault();

                expItemGroupDB.code = expItemGroup.code;
                expItemGroupDB.description = expItemGroup.description;
                expItemGroupDB.comments = expItemGroup.comments;
                expItemGroupDB.company_id = LoginUser.company;
                expItemGroupDB.active = expItemGroup.active;

                expItemGroupDB.last_user = LoginUser.person_id;
                expItemGroupDB.last_update = System.DateTime.Now;
                expItemGroupDB.last_time = System.DateTime.Now.TimeOfDay;

                db.SaveChanges();

                return expItemGroup;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:updateExpenseItemGroupA", expItemGroup.group_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same steps as updateExpenseItemGroupA, run against the B table.
        /// </summary>
        public ExpenseItemGroup updateExpenseItemGroupB(ExpenseItemGroup expItemGroup, LoginInfo LoginUser)
        {
            try
            {

                expense_item_group_b expItemGroupDB = db.expense_item_group_b.Where(o => o.group_id == expItemGroup.group_id && o.company_id == LoginUser.company).FirstOrDefault();

                expItemGroupDB.code = expItemGroup.code;
                expItemGroupDB.description = expItemGroup.description;
                expItemGroupDB.comments = expItemGroup.comments;
                expItemGroupDB.company_id = LoginUser.company;
                expItemGroupDB.active = expItemGroup.active;

                expItemGroupDB.last_user = LoginUser.person_id;
                expItemGroupDB.last_update = System.DateTime.Now;
                expItemGroupDB.last_time = System.DateTime.Now.TimeOfDay;

                db.SaveChanges();

                return expItemGroup;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:updateExpenseItemGroupB", expItemGroup.group_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same steps as updateExpenseItemGroupA, run against the C table.
        /// </summary>
        public ExpenseItemGroup updateExpenseItemGroupC(ExpenseItemGroup expItemGroup, LoginInfo LoginUser)
        {
            try
            {

                expense_item_group_c expItemGroupDB = db.expense_item_group_c.Where(o => o.group_id == expItemGroup.group_id && o.company_id == LoginUser.company).FirstOrDefault();

                expItemGroupDB.code = expItemGroup.code;
                expItemGroupDB.description = expItemGroup.description;
                expItemGroupDB.comments = expItemGroup.comments;
                expItemGroupDB.company_id = LoginUser.company;
                expItemGroupDB.active = expItemGroup.active;

                expItemGroupDB.last_user = LoginUser.person_id;
                expItemGroupDB.last_update = System.DateTime.Now;
                expItemGroupDB.last_time = System.DateTime.Now.TimeOfDay;

                db.SaveChanges();

                return expItemGroup;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:updateExpenseItemGroupC", expItemGroup.group_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Uses only the group_id of the passed object and ignores its other fields. It returns 1
        /// when the row was removed, -1 when the row exists but can_delete is false, and 0 when no
        /// row matches or an error was logged, so a 0 by itself does not tell these last two apart.
        /// The company comes from CurrentProfile.LoginUser rather than a parameter, so that profile
        /// must be set before the call.
        /// </summary>
        public int deleteExpenseItemGroupA(ExpenseItemGroup expItemGroup)
        {
            try
            {

                expense_item_group_a expItemGroupDB = db.expense_item_group_a.Where(o => o.group_id == expItemGroup.group_id && o.company_id == CurrentProfile.LoginUser.company).FirstOrDefault();
                if (expItemGroupDB == null) { return 0; }

                // A protected row is left in place, and the refusal is reported as -1 without
                // logging.
                if (!expItemGroupDB.can_delete)
                {
                    return -1;
                }

                if (expItemGroupDB != null)
                {
                    db.expense_item_group_a.Remove(expItemGroupDB);
                    // SaveChanges issues the delete. If the database rejects it, the exception is
                    // logged and 0 is returned.
                    db.SaveChanges();
                }

                return 1;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:deleteExpenseItemGroupA", expItemGroup.group_id.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Same lookup, result codes and use of CurrentProfile as deleteExpenseItemGroupA, on the B
        /// table.
        /// </summary>
        public int deleteExpenseItemGroupB(ExpenseItemGroup expItemGroup)
        {
            try
            {

                expense_item_group_b expItemGroupDB = db.expense_item_group_b.Where(o => o.group_id == expItemGroup.group_id && o.company_id == CurrentProfile.LoginUser.company).FirstOrDefault();
                if (expItemGroupDB == null) { return 0; }

                if (!expItemGroupDB.can_delete)
                {
                    return -1;
                }

                if (expItemGroupDB != null)
                {
                    db.expense_item_group_b.Remove(expItemGroupDB);
                    db.SaveChanges();
                }

                return 1;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:deleteExpenseItemGroupB", expItemGroup.group_id.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Same lookup, result codes and use of CurrentProfile as deleteExpenseItemGroupA, on the C
        /// table.
        /// </summary>
        public int deleteExpenseItemGroupC(ExpenseItemGroup expItemGroup)
        {
            try
            {

                expense_item_group_c expItemGroupDB = db.expense_item_group_c.Where(o => o.group_id == expItemGroup.group_id && o.company_id == CurrentProfile.LoginUser.company).FirstOrDefault();
                if (expItemGroupDB == null) { return 0; }

                if (!expItemGroupDB.can_delete)
                {
                    return -1;
                }

                if (expItemGroupDB != null)
                {
                    db.expense_item_group_c.Remove(expItemGroupDB);
                    db.SaveChanges();
                }

                return 1;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:deleteExpenseItemGroupC", expItemGroup.group_id.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Each company keeps one expense_item_group_titles row that holds the display titles of
        /// all three groups, and this method sets only title A. With no row yet, it creates one
        /// with titles B and C empty. Otherwise it changes title A and the last-change stamps and
        /// keeps the other titles as stored. It returns true on success and false after logging any
        /// error.
        /// </summary>
        public Boolean addUpdateExpenseItemGroupATitle(LoginInfo LoginUser, String groupTitleA)
        {
            try
            {
                // A null argument is stored as an empty string, so passing null clears title A
                // instead of writing null.
                if (groupTitleA == null) { groupTitleA = ""; }

                // No order is given, so if a company ever had several title rows, which one is
                // changed is up to the database.
                expense_item_group_titles expItemGroupTitle = db.expense_item_group_titles.Where(o => o.company_id == LoginUser.company).FirstOrDefault();
                if (expItemGroupTitle == null)
                {
                    expItemGroupTitle = new expense_item_group_titles();
                    expItemGroupTitle.company_id = LoginUser.company;
                    expItemGroupTitle.group_title_a = groupTitleA;
                    expItemGroupTitle.group_title_b = "";
                    expItemGroupTitle.group_title_c = "";

                    expItemGroupTitle.create_user = LoginUser.person_id;
                    expItemGroupTitle.create_date = System.DateTime.Now;
                    expItemGroupTitle.create_time = System.DateTime.Now.TimeOfDay;
                    expItemGroupTitle.last_user = LoginUser.person_id;
                    expItemGroupTitle.last_update = System.DateTime.Now;
                    expItemGroupTitle.last_time = System.DateTime.Now.TimeOfDay;

                    db.expense_item_group_titles.Add(expItemGroupTitle);
                    db.SaveChanges();
                }
                else
                {
                    expItemGroupTitle.group_title_a = groupTitleA;
                    expItemGroupTitle.last_user = LoginUser.person_id;
                    expItemGroupTitle.last_update = System.DateTime.Now;
                    expItemGroupTitle.last_time = System.DateTime.Now.TimeOfDay;
                    db.SaveChanges();
                }

                return true;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:addUpdateExpenseItemGroupATitle", "");
                return false;
            }
        }

        /// <summary>
        /// Same create-or-update steps as the title A method, changing only title B and creating a
        /// new row with titles A and C empty.
        /// </summary>
        public Boolean addUpdateExpenseItemGroupBTitle(LoginInfo LoginUser, String groupTitleB)
        {
            try
            {
                if (groupTitleB == null) { groupTitleB = ""; }

                expense_item_group_titles expItemGroupTitle = db.expense_item_group_titles.Where(o => o.company_id == LoginUser.company).FirstOrDefault();
                if (expItemGroupTitle == null)
                {
                    expItemGroupTitle = new expense_item_group_titles();
                    expItemGroupTitle.company_id = LoginUser.company;
                    expItemGroupTitle.group_title_a = "";
                    expItemGroupTitle.group_title_b = groupTitleB;
                    expItemGroupTitle.group_title_c = "";

                    expItemGroupTitle.create_user = LoginUser.person_id;
                    expItemGroupTitle.create_date = System.DateTime.Now;
                    expItemGroupTitle.create_time = System.DateTime.Now.TimeOfDay;
                    expItemGroupTitle.last_user = LoginUser.person_id;
                    expItemGroupTitle.last_update = System.DateTime.Now;
                    expItemGroupTitle.last_time = System.DateTime.Now.TimeOfDay;

                    db.expense_item_group_titles.Add(expItemGroupTitle);
                    db.SaveChanges();
                }
                else
                {
                    expItemGroupTitle.group_title_b = groupTitleB;
                    expItemGroupTitle.last_user = LoginUser.person_id;
                    expItemGroupTitle.last_update = System.DateTime.Now;
                    expItemGroupTitle.last_time = System.DateTime.Now.TimeOfDay;
                    db.SaveChanges();
                }

                return true;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:addUpdateExpenseItemGroupBTitle", "");
                return false;
            }
        }

        /// <summary>
        /// Same create-or-update steps as the title A method, changing only title C and creating a
        /// new row with titles A and B empty.
        /// </summary>
        public Boolean addUpdateExpenseItemGroupCTitle(LoginInfo LoginUser, String groupTitleC)
        {
            try
            {
                if (groupTitleC == null) { groupTitleC = ""; }

                expense_item_group_titles expItemGroupTitle = db.expense_item_group_titles.Where(o => o.company_id == LoginUser.company).FirstOrDefault();
                if (expItemGroupTitle == null)
                {
                    expItemGroupTitle = new expense_item_group_titles();
                    expItemGroupTitle.company_id = LoginUser.company;
                    expItemGroupTitle.group_title_a = "";
                    expItemGroupTitle.group_title_b = "";
                    expItemGroupTitle.group_title_c = groupTitleC;

                    expItemGroupTitle.create_user = LoginUser.person_id;
                    expItemGroupTitle.create_date = System.DateTime.Now;
                    expItemGroupTitle.create_time = System.DateTime.Now.TimeOfDay;
                    expItemGroupTitle.last_user = LoginUser.person_id;
                    expItemGroupTitle.last_update = System.DateTime.Now;
                    expItemGroupTitle.last_time = System.DateTime.Now.TimeOfDay;

                    db.expense_item_group_titles.Add(expItemGroupTitle);
                    db.SaveChanges();
                }
                else
                {
                    expItemGroupTitle.group_title_c = groupTitleC;
                    expItemGroupTitle.last_user = LoginUser.person_id;
                    expItemGroupTitle.last_update = System.DateTime.Now;
                    expItemGroupTitle.last_time = System.DateTime.Now.TimeOfDay;
                    db.SaveChanges();
                }

                return true;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:addUpdateExpenseItemGroupCTitle", "");
                return false;
            }
        }

        /// <summary>
        /// Returns an object unless an error occurs, in which case it returns null. That object is
        /// the company's stored titles row when one exists, and otherwise a new object with all
        /// three titles empty, so callers can read the titles without a null check. The fallback
        /// object is never added to the context, so it is not written to the database.
        /// </summary>
        public expense_item_group_titles getExpenseItemGroupTitles(LoginInfo LoginUser)
        {
            try
            {
                expense_item_group_titles expItemGroupTitles = new expense_item_group_titles();
                expItemGroupTitles.group_title_a = "";
                expItemGroupTitles.group_title_b = "";
                expItemGroupTitles.group_title_c = "";

                expense_item_group_titles expItemGroupTitle = db.expense_item_group_titles.Where(o => o.company_id == LoginUser.company).FirstOrDefault();
                if (expItemGroupTitle != null)
                {
                    expItemGroupTitles = expItemGroupTitle;
                }

                return expItemGroupTitles;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:addUpdateExpenseItemGroupTitle", "");
                return null;
            }
        }

        /// <summary>
        /// A category_id of 0 marks a new category and goes to AddExpenseCategory; any other value
        /// goes to updateExpenseCategory. Both return the stored entity rather than the passed
        /// object, so for a new category the result carries the generated category_id. Both callees
        /// catch their own errors and return null, so a failure inside them shows up here as a null
        /// result without reaching this catch.
        /// </summary>
        public expense_category AddUpdateExpenseCategory(expense_category expCategory, LoginInfo LoginUser)
        {
            try
            {
                if (expCategory.category_id == 0)
                {
                    expCategory = AddExpenseCategory(expCategory, LoginUser);
                }
                else
                {
                    expCategory = updateExpenseCategory(expCategory, LoginUser);
                }
                return expCategory;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:AddUpdateExpenseCategory", expCategory.category_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Saves each item in turn through AddUpdateExpenseCategory, each with its own SaveChanges,
        /// and returns the results in input order. A failing item leaves null in its slot and the
        /// rest are still saved. For example, three items where the second fails give saved, null,
        /// saved. An empty list gives an empty result.
        /// </summary>
        public List<expense_category> AddUpdateExpenseCategories(List<expense_category> items, LoginInfo LoginUser)
        {
            try
            {
                List<expense_category> retItems = new List<expense_category>();
                foreach (var item in items)
                {
                    var retCategory = AddUpdateExpenseCategory(item, LoginUser);
                    retItems.Add(retCategory);
                }
                return retItems;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:AddUpdateExpenseCategories", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds a new row from the caller's code, description, comments and active, with
        /// company_id from the user, create and last-change stamps, and can_delete set to true. It
        /// then saves and returns the new entity, which now holds its generated category_id, not
        /// the caller's object.
        /// </summary>
        public expense_category AddExpenseCategory(expense_category expCategory, LoginInfo LoginUser)
        {
            try
            {
                expense_category expCategoryDB = new expense_category();

                expCategoryDB.code = expCategory.code;
                expCategoryDB.description = expCategory.description;
                expCategoryDB.comments = expCategory.comments;
                expCategoryDB.company_id = LoginUser.company;
                expCategoryDB.active = expCategory.active;

                expCategoryDB.create_user = LoginUser.person_id;
                expCategoryDB.create_date = System.DateTime.Now;
                expCategoryDB.create_time = System.DateTime.Now.TimeOfDay;
                expCategoryDB.last_user = LoginUser.person_id;
                expCategoryDB.last_update = System.DateTime.Now;
                expCategoryDB.last_time = System.DateTime.Now.TimeOfDay;
                expCategoryDB.can_delete = true;

                db.expense_category.Add(expCategoryDB);
                db.SaveChanges();

                return expCategoryDB;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:addExpenseCategory", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Finds the category by ID and the user's company, overwrites code, description, comments,
        /// active and the last-change stamps, and returns the stored entity. The create fields and
        /// can_delete keep their stored values. If no row matches, the method ends in its catch
        /// block and returns null.
        /// </summary>
        public expense_category updateExpenseCategory(expense_category expCategory, LoginInfo LoginUser)
        {
            try
            {

                expense_category expCategoryDB = db.expense_category.Where(o => o.category_id == expCategory.category_id && o.company_id == LoginUser.company).FirstOrDefault();

                expCategoryDB.code = expCategory.code;
                expCategoryDB.description = expCategory.description;
                expCategoryDB.comments = expCategory.comments;
                expCategoryDB.company_id = LoginUser.company;
                expCategoryDB.active = expCategory.active;

                expCategoryDB.last_user = LoginUser.person_id;
                expCategoryDB.last_update = System.DateTime.Now;
                expCategoryDB.last_time = System.DateTime.Now.TimeOfDay;

                db.SaveChanges();

                return expCategoryDB;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:updateExpenseCategory", expCategory.category_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Uses the same result codes as the group deletes: 1 when removed, -1 when can_delete is
        /// false, and 0 when not found or after a logged error. The company again comes from
        /// CurrentProfile.LoginUser.
        /// </summary>
        public int deleteExpenseCategory(expense_category expCategory)
        {
            try
            {

                expense_category expCategoryDB = db.expense_category.Where(o => o.category_id == expCategory.category_id && o.company_id == CurrentProfile.LoginUser.company).FirstOrDefault();
                if (expCategoryDB == null) { return 0; }

                if (!expCategoryDB.can_delete)
                {
                    return -1;
                }

                if (expCategoryDB != null)
                {
                    db.expense_category.Remove(expCategoryDB);
                    db.SaveChanges();
                }

                return 1;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:deleteExpenseItemGroup", expCategory.category_id.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Returns the description column, not the code, of the category with this ID, matching on
        /// category_id alone. It returns null when there is no such category or after an error is
        /// logged.
        /// </summary>
        public String GetExpenseCategoryName(int category_id)
        {
            try
            {
                return db.expense_category.Where(c => c.category_id == category_id).Select(c => c.description).FirstOrDefault();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:ExpenseManager:GetExpenseCategoryName", "");
                return null;
            }
        }
        #endregion

        #region ExpenseRole
        /// <summary>
        /// Looks up the user's role in expense_roles_people by company and person, then expands it
        /// through the overload that takes a role ID.
        /// </summary>
        public List<int> getChildrenExpenseRoleIDs(LoginInfo loginUser)
        {
            try
            {
                // No order is given, so for a person linked to several roles only the first row
                // the database returns is used. When the person has no role row, FirstOrDefault
                // yields 0 and role 0 is passed on.
                var first_role_id = db.expense_roles_people.Where(r => r.company_id == loginUser.company && r.person_id == loginUser.person_id).Select(r => r.role_id).FirstOrDefault();
                return getChildrenExpenseRoleIDs(first_role_id, loginUser);
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:getChildrenExpenseRoleIDs", loginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Reads the rows of the database function expense_chart_children for this role and the
        /// user's company, maps each row to ChartTitlesNode, and keeps only its id. The role ID and
        /// company are written into the SQL text as their string forms. The IDs come back in the
        /// order the function gives them, without any removal of duplicates here.
        /// </summary>
        public List<int> getChildrenExpenseRoleIDs(int roleID, LoginInfo loginUser)
        {
            try
            {
                return db.Database.SqlQuery<ChartTitlesNode>("select * from expense_chart_children(" + roleID + "," + loginUser.company + ") ").ToList().Select(n => n.id).ToList();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:getChildrenExpenseRoleIDs", roleID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Chains the two lookups: the role IDs returned for the user's own role, then the
        /// person_id of every expense_roles_people row in the same company whose role is in that
        /// list.
        /// </summary>
        public List<int> getChildrenExpenseRoleIDsPeople(LoginInfo loginUser)
        {
            try
            {
                var listOfChildrenfRoleIds = getChildrenExpenseRoleIDs(loginUser);
                // Contains on the local list becomes an IN condition on role_id. ToList loads
                // whole rows before person_id is picked in memory. A person who holds several of
                // the listed roles appears once per matching row.
                return db.expense_roles_people.Where(p => p.company_id == loginUser.company && listOfChildrenfRoleIds.Contains(p.role_id)).ToList().Select(o => o.person_id).ToList();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:getChildrenExpenseRoleIDsPeople", loginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same as the other overload, but it starts from the given role instead of the user's own.
        /// </summary>
        public List<int> getChildrenExpenseRoleIDsPeople(int roleID, LoginInfo loginUser)
        {
            try
            {
                var listOfChildrenfRoleIds = getChildrenExpenseRoleIDs(roleID, loginUser);
                return db.expense_roles_people.Where(p => p.company_id == loginUser.company && listOfChildrenfRoleIds.Contains(p.role_id)).ToList().Select(o => o.person_id).ToList();
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:getChildrenExpenseRoleIDsPeople", roleID.ToString());
                return null;
            }
        }

        /// <summary>
        /// A role_id of 0 adds the role and any other value updates it. Both callees return the
        /// stored entity, or null after logging their own error.
        /// </summary>
        public expense_roles AddUpdateExpenseRole(expense_roles expRole, LoginInfo LoginUser)
        {
            try
            {
                if (expRole.role_id == 0)
                {
                    expRole = AddExpenseRole(expRole, LoginUser);
                }
                else
                {
                    expRole = updateExpenseRole(expRole, LoginUser);
                }
                return expRole;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:AddUpdateExpenseRole", expRole.role_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Handles the items one by one, each saved separately. A failed item leaves null in its
        /// slot and does not stop the rest. An empty list gives an empty result.
        /// </summary>
        public List<expense_roles> AddUpdateExpenseRoles(List<expense_roles> items, LoginInfo LoginUser)
        {
            try
            {
                List<expense_roles> retItems = new List<expense_roles>();
                foreach (var item in items)
                {
                    var retRole = AddUpdateExpenseRole(item, LoginUser);
                    retItems.Add(retRole);
                }
                return retItems;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:AddUpdateExpenseRoles", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds a new role from code, description, comments and active, with the user's company
        /// and create and last-change stamps. It then saves and returns the entity, which now holds
        /// its generated role_id.
        /// </summary>
        public expense_roles AddExpenseRole(expense_roles expRole, LoginInfo LoginUser)
        {
            try
            {
                expense_roles expRoleDB = new expense_roles();

                expRoleDB.code = expRole.code;
                expRoleDB.description = expRole.description;
                expRoleDB.comments = expRole.comments;
                expRoleDB.company_id = LoginUser.company;
                expRoleDB.active = expRole.active;

                expRoleDB.create_user = LoginUser.person_id;
                expRoleDB.create_date = System.DateTime.Now;
                expRoleDB.create_time = System.DateTime.Now.TimeOfDay;
                expRoleDB.last_user = LoginUser.person_id;
                expRoleDB.last_update = System.DateTime.Now;
                expRoleDB.last_time = System.DateTime.Now.TimeOfDay;

                db.expense_roles.Add(expRoleDB);
                db.SaveChanges();

                return expRoleDB;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:addExpenseRole", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Finds the role by ID and the user's company, overwrites the editable fields and
        /// last-change stamps, and returns the stored entity, leaving the create fields unchanged.
        /// If no row matches, the method ends in its catch block, logs the role_id and returns
        /// null.
        /// </summary>
        public expense_roles updateExpenseRole(expense_roles expRole, LoginInfo LoginUser)
        {
            try
            {

                expense_roles expRoleDB = db.expense_roles.Where(o => o.role_id == expRole.role_id && o.company_id == LoginUser.company).FirstOrDefault();

                expRoleDB.code = expRole.code;
                expRoleDB.description = expRole.description;
                expRoleDB.comments = expRole.comments;
                expRoleDB.company_id = LoginUser.company;
                expRoleDB.active = expRole.active;

                expRoleDB.last_user = LoginUser.person_id;
                expRoleDB.last_update = System.DateTime.Now;
                expRoleDB.last_time = System.DateTime.Now.TimeOfDay;

                db.SaveChanges();

                return expRoleDB;
            }
            catch (Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:warehouseManager:updateExpenseRole", expRole.role_id.ToString());
                return null;
            }
        }
        #endregion
    }
}
