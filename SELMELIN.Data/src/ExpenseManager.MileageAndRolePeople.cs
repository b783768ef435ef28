/*
 * Handles data access for expense roles, the people assigned to them and the daily mileage rows of
 * an expense, using the shared db context of the partial ExpenseManager class. Most queries are
 * limited to one company id, usually taken from the LoginInfo passed in. Mileage goes through a
 * cycle: generateExpenseMileageEntries creates one zeroed row per day of the expense's date range,
 * and GetExpenseMileagePaged reads those rows back as ExpenseMileage objects. UpdateMileage then
 * writes edited values onto existing rows, and FinalizeMileage sets a flag on the expense header.
 * Every method catches exceptions, logs them through ErrorHandler and returns a fallback value (0,
 * -1, false or null) instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Entity;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using Npgsql;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Runtime.Serialization.Json;
using System.Web.UI.WebControls;
using System.Data;
using SELMELIN.Utilities;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        #region Expense Roles & People
    
            #region Expense Role
            /// <summary>
            /// deleted an expensr role with a matching ID
            /// </summary>
            /// <param name="expRole"></param>
            /// <returns></returns>
            public int deleteExpenseRole(expense_roles expRole, LoginInfo loginUser)
            {
                // Returns -1 when the role is referenced by expense_roles_chart, 0 when an
                // exception occurs, and 1 otherwise, including when no role matched.
                try
                {
                    // The role must belong to the caller's company, so a role_id from another
                    // company finds nothing and the method returns 1 without deleting anything.
                    expense_roles itemToDelete = db.expense_roles.Where(o => o.role_id == expRole.role_id && o.company_id == loginUser.company).FirstOrDefault();
                    expense_roles_chart hasChart = null;
                    if (itemToDelete != null)
                        hasChart = db.expense_roles_chart.Where(c => c.role_id == itemToDelete.role_id).FirstOrDefault();
                    // The chart check runs before any Remove call, so a role still used in the
                    // chart is left untouched together with its people and item types.
                    if (hasChart != null)
                        return -1;
                    if (itemToDelete != null)
                    {
                        // Remove only marks the role for deletion; the role and its dependent rows
                        // are deleted together by the single SaveChanges below.
                        db.expense_roles.Remove(itemToDelete);
                        //Delete any role people associated to the deleted item
                        List<expense_roles_people> existingPeople = db.expense_roles_people.Where(p => p.role_id == itemToDelete.role_id & p.company_id == loginUser.company).ToList();
                        for (int i = 0; i < existingPeople.Count(); i++)
                        {
                            db.expense_roles_people.Remove(existingPeople[i]);
                        }
                        //Delete any people item types associated to the deleted item
                        List<expense_role_item_type> existingItemTypes = db.expense_role_item_type.Where(p => p.role_id == itemToDelete.role_id & p.company_id == loginUser.company).ToList();
                        for (int i = 0; i < existingItemTypes.Count(); i++)
                        {
                            db.expense_role_item_type.Remove(existingItemTypes[i]);
                        }
                        // One SaveChanges commits all three kinds of removal at once; if it
                        // throws, the catch block returns 0.
                        db.SaveChanges();
                    }
                    return 1;
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:warehouseManager:deleteExpenseRole", expRole.role_id.ToString());
                    return 0;
                }
            }
            #endregion 

     
        #endregion

        #region Expense Mileage

        /// <summary>
        /// gets all expense mileage entries that matched the filtering criteria
        /// </summary>
        /// <param name="Paging">variables from the query string</param>
        /// <returns>Returns Countlist,pagelist,filters,filterLists and defaultColumns</returns>
        public object GetExpenseMileagePaged(LoginInfo LoginUser, PagingQuery Paging, int expenseID)
        {
            // Every mileage row of the expense is returned as a single page, and total is the row
            // count; for example, a seven-day expense gives page 1, total 7 and seven rows.
            try
            {

                // The converted pattern is used below to turn each mileage_date into display text.
                string dateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
                List<expense_mileage> tblList = new List<expense_mileage>(); // tblList holds all of the records from the database
                List<ExpenseMileage> items = new List<ExpenseMileage>(); // items holds all of the core object records that'll be used to fill the UI
                // If GetExpenseMileage fails it returns null, the foreach then throws, and the
                // catch below returns null to the caller.
                tblList = GetExpenseMileage(LoginUser, expenseID);
                foreach (var tblItem in tblList)
                {
                    ExpenseMileage item = new ExpenseMileage();
                    item.entry_id = tblItem.entry_id;
                    item.expense_id = tblItem.expense_id;
                    // Taken from the login, which matches the row value because GetExpenseMileage
                    // already filters by that company.
                    item.company_id = LoginUser.company;
                    item.start_mileage = tblItem.start_mileage;
                    item.end_mileage = tblItem.end_mileage;
                    item.work_distance = tblItem.work_distance;
                    item.personal_distance = tblItem.personal_distance;
                    item.mileage_date = languagefunctions.formatDate(tblItem.mileage_date, dateFormat);
                    item.comments = tblItem.comments;
                    item.vehicle_id = tblItem.vehicle_id;
                    items.Add(item);
                }
                return new { page = 1, total = items.Count, rows = items };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:getExpenseMileage", "Filters" + Paging.filter);
                return null;
            }
        }

        public List<expense_mileage> GetExpenseMileage(LoginInfo LoginUser, int expenseID)
        {
            try
            {
                // Sorting by mileage_date makes the rows come back in day order, matching the way
                // they are generated.
                return db.expense_mileage.Where(m => m.company_id == LoginUser.company && m.expense_id == expenseID).OrderBy(m => m.mileage_date).ToList(); //Gets all the data of table

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GetExpenseMileage", "expense_id" + expenseID);
                return null;
            }
        }
        public bool generateExpenseMileageEntries(int person_id, int company_id, expense expHeader)
        {
            try
            {
                //Generate mileage entries
                PersonManager personManager = new PersonManager(db);
                // A person with no vehicle gets vehicle_id 0 on every new row.
                company_vehicle v = personManager.GetPersonsVehicle(person_id, company_id);
                int vid = v != null? v.vehicle_id: 0;
                
                languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
                // The rows that already exist are loaded once, so calling this again only adds the
                // days that are still missing and never duplicates a day.
                List<expense_mileage> expMileages = db.expense_mileage.Where(m => m.company_id == company_id & m.expense_id == expHeader.expense_id).ToList();
                int count = 0;
                // The guard compares calendar dates, while the loop compares full DateTime values;
                // for a start on the 1st and an end on the 3rd, count runs 0, 1 and 2, giving
                // three rows.
                if (expHeader.startdate.Date <= expHeader.enddate.Date)
                    while (expHeader.startdate.AddDays(count) <= expHeader.enddate)
                    {
                        DateTime currentDate = expHeader.startdate.AddDays(count);
                        // A day counts as saved only when a stored mileage_date equals currentDate
                        // exactly, time of day included.
                        if (expMileages.Where(m => m.mileage_date == currentDate).Count() == 0) //not one of the saved days
                        {
                            //create a new expense_mileage Item and save it with DAte:
                            expense_mileage item = new expense_mileage();
                            item.mileage_date = currentDate;
                            // New rows start with zero readings and distances and an empty
                            // comment, ready for UpdateMileage to fill in.
                            item.start_mileage = 0;
                            item.end_mileage = 0;
                            item.work_distance = 0;
                            item.personal_distance = 0;
                            item.comments = "";
                            item.company_id = company_id;
                            item.expense_id = expHeader.expense_id;
                            item.vehicle_id = vid;
                            item.create_user = person_id;
                            // Creation and last-update stamps are both set to the current time,
                            // with the time of day also stored in separate fields.
                            item.create_date = DateTime.Now;
                            item.create_time = DateTime.Now.TimeOfDay;
                            item.last_user = person_id;
                            item.last_update = DateTime.Now;
                            item.last_time = DateTime.Now.TimeOfDay;
                            db.expense_mileage.Add(item);
                        }
                        count++;
                    }
                // All the new rows are saved in one call, so a failure saves none of them and the
                // method returns false.
                db.SaveChanges();

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:generateExpenseMileageEntries", "");
                return false;
            }
        }

        /// <summary>
        /// Each edited entry is applied only when its entry_id belongs to the given expense and to
        /// the user's company; entries that don't match are skipped without an error.
        /// </summary>
        public bool UpdateMileage(int expenseID, List<ExpenseMileage> data, LoginInfo loginUser)
        {
            try
            {
                foreach (var it in data)
                {
                    expense_mileage m = db.expense_mileage.Where(em => em.company_id == loginUser.company & em.expense_id == expenseID & em.entry_id == it.entry_id).FirstOrDefault<expense_mileage>();
                    if (m != null)
                    {
                        m.start_mileage = it.start_mileage;
                        m.end_mileage = it.end_mileage;
                        m.personal_distance = it.personal_distance;
                        m.work_distance = it.work_distance;
                        // A null comment is stored as an empty string, matching the value used
                        // when rows are generated.
                        m.comments = it.comments == null ? "" : it.comments;
                        // Start and end readings are copied as sent; no distance is recalculated
                        // from them.
                        m.vehicle_id = it.vehicle_id;
                        m.last_update = DateTime.Now;
                        m.last_time = DateTime.Now.TimeOfDay;
                        m.last_user = loginUser.person_id;


                    }
                }
                // All the matched edits are committed together; if this throws, none of them are
                // saved.
                db.SaveChanges();

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:UpdateMileage", "");
                return false;
            }
        }

        /// <summary>
        /// Returns false when the expense does not exist in the user's company; passing false for
        /// finalized sets the flag back to 0.
        /// </summary>
        public bool FinalizeMileage(int expenseID, bool finalized, LoginInfo loginUser)
        {
            try
            {
                var expense = (from ex in db.expense
                            where ex.expense_id == expenseID
                            && ex.company_id == loginUser.company
                            select ex).FirstOrDefault<expense>();
                if (expense == null)
                {
                    return false;
                }
                // Finalize Mileage
                expense.mileage_finalized = finalized ? 1 : 0;
                db.SaveChanges();

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:FinalizeMileage", "");
                return false;
            }
        }

        #endregion

        #region Expense Role Person
        /// <summary>
        /// /Sets the roll of the person with play in
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="person"></param>
        /// <param name="Loggeduser"></param>
        /// <returns></returns>
        public bool AddUpdateExpenseRolePerson(int ID, person person, LoginInfo Loggeduser)
        {
            try
            {
                // A link is added only when no row exists yet for this company, role and person;
                // if one exists, nothing changes and the method still returns true.
                if ((from o in db.expense_roles_people where o.company_id == Loggeduser.company && o.role_id == ID && o.person_id == person.person_id select o).Count() == 0)//add operation
                {
                    ID = AddNewExpenseRolePerson(person, ID, Loggeduser);

                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:AddUpdateExpenseRolePerson", ID.ToString());
                return false;
            }

        }

        /// <summary>
        /// The company comes from the company_ID parameter rather than from a login, and the method
        /// returns true whether or not a matching link was found.
        /// </summary>
        public bool DeleteExpenseRolePerson(int ID, int company_ID, person person)
        {
            try
            {
                var item = (from o in db.expense_roles_people 
                            where o.role_id == ID 
                            && o.person_id == person.person_id
                            && o.company_id == company_ID
                            select o).FirstOrDefault();
                if (item != null)
                {
                    // Only the first matching link is removed; SaveChanges runs only when there
                    // was something to remove.
                    db.expense_roles_people.Remove(item);
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:DeleteExpenseRolePerson", ID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the role_id that was passed in once the link is saved, or -1 if the insert
        /// fails.
        /// </summary>
        public int AddNewExpenseRolePerson(person person, int role_id, LoginInfo Loggeduser)
        {
            try
            {
                //Ad person rolation to table 
                var role = new expense_roles_people();
                role.company_id = Loggeduser.company;
                role.role_id = role_id;
                role.person_id = person.person_id;
                db.expense_roles_people.Add(role);
                db.SaveChanges();
                return role.role_id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:AddNewExpenseRolePerson", Loggeduser.username);
                return -1;
            }
        }

     
        public int GetExpenseRoleByPersonID(int person_id, int company_id)
        {
            try
            {
                // With no ordering given, a person linked to several roles gets whichever row the
                // database returns first.
                var role_id = (from t in db.expense_roles_people
                            where t.person_id == person_id && t.company_id == company_id
                            select t.role_id).FirstOrDefault();
                // FirstOrDefault over an int projection gives 0 when the person has no role, the
                // same value the catch block returns.
                return role_id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:GetExpenseRoleByPersonID", person_id.ToString());
                return 0;
            }
        }
        #endregion

        #region Expense Role Person Chart

        /// <summary>
        /// Returns true when the company has at least one row in expense_roles_chart, and false
        /// when it has none or the query fails.
        /// </summary>
        public bool ExpenseChartExists(int company_id)
        {
            try
            {
                return (from c in db.expense_roles_chart
                             where c.company_id == company_id
                             select c).Count() > 0;


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:ExpenseChartExists", "company_id: "+ company_id);

                return false;
            }
        }
        #endregion

    }
}
