/*
 * Reads and writes a company's shift definitions and the rows that assign people to shifts,
 * opening a new SQLExecute connection from ConnectionHelpers for each operation. Company and user
 * come from the shared CurrentProfile.LoginUser state, except where a method takes explicit ids or
 * a LoginInfo. The static methods sync or read a person's assignment set, with shift ids passed as
 * comma-separated strings. The instance methods upsert or delete single shifts and assignments,
 * and the batch variants call the single-item method for each element. Most failures are caught
 * and turned into null or false, usually after logging through ErrorHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.Shift;

namespace SELMELIN.Data.Shift
{
    using Shift = SELMELIN.POCOs.Shift.Shift;

    public class ShiftManager
    {
        /// <summary>
        /// Replaces the logged-in user's assignments with the ids in a string such as "3,7". It
        /// hard-deletes every person_shift row for that person and company, then inserts one new
        /// row per id. An empty string only deletes. A null string fails the empty check and then
        /// throws inside Split, and the empty catch discards that exception without logging.
        /// </summary>
        public static void SaveShiftsForCurrentUser(string shifts)
        {
            try
            {
                if (shifts == "")
                {
                    using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        sql.NonQuery("delete from person_shift where person_id = " + CurrentProfile.LoginUser.person_id + " and company_id = " + CurrentProfile.LoginUser.company);
                    }
                }
                else
                {
                    // Parsing happens before any connection is opened, so a bad token such as
                    // "3,x" throws here and leaves the existing rows untouched. Duplicate ids such
                    // as "3,3" are kept and produce two inserted rows.
                    List<int> shiftIDList = shifts.Split(',').Select(int.Parse).ToList();

                    using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // This removes rows physically, whereas SaveShiftsForUser only marks them
                        // is_deleted. If an insert below throws, the loop stops and the empty
                        // catch swallows the error, and this method does not undo the delete or
                        // earlier inserts.
                        sql.NonQuery("delete from person_shift where person_id = " + CurrentProfile.LoginUser.person_id + " and company_id = " + CurrentProfile.LoginUser.company);

                        foreach (var sh in shiftIDList)
                        {
                            var tempShift = new PersonShift { person_id = CurrentProfile.LoginUser.person_id, company_id = CurrentProfile.LoginUser.company, shift_id = sh, create_date = DateTime.Now, create_user = CurrentProfile.LoginUser.person_id, last_user = CurrentProfile.LoginUser.person_id, last_update = DateTime.Now };

                            sql.Insert(tempShift);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Syncs one person's non-deleted assignments in a given company to the requested id list
        /// by comparing on shift_id. For example, existing {1,2} and requested "2,3" give upsert
        /// [2], insert [3] and delete [1]. A null or empty string soft-deletes every existing row.
        /// Errors are logged and swallowed, and the method has no return value.
        /// </summary>
        public static void SaveShiftsForUser(string shifts, int personID, int companyID)
        {
            try
            {
                // This empty list is replaced by the Select result before it is used.
                var existingShifts = new List<PersonShift>();
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    existingShifts = sql.Select<PersonShift>(new QueryExtender { Where = " company_id = " + companyID + " and person_id = " + personID + " and is_deleted = false" }, false);
                }

                if (!string.IsNullOrEmpty(shifts))
                {
                    var shiftList = shifts.Split(',').Select(int.Parse).ToList();
                    // Each new row carries only shift_id here. Person, company and audit fields
                    // are filled in just before insert.
                    var newShifts = new List<PersonShift>();
                    foreach (int i in shiftList)
                    {
                        newShifts.Add(new PersonShift { shift_id = i });
                    }

                    // Rows present on both sides keep their data, and only last_update and
                    // last_user are refreshed. Requested ids that are missing from existing rows
                    // go to insert once per occurrence, so "3,3" inserts 3 twice.
                    var upsert = existingShifts.Where(es => newShifts.Any(ns => ns.shift_id == es.shift_id)).ToList();
                    var insert = newShifts.Where(ns => !existingShifts.Any(es => es.shift_id == ns.shift_id)).ToList();
                    // Rows that were soft-deleted earlier are not loaded above, so requesting such
                    // an id again inserts a fresh row rather than reviving the old one.
                    var delete = existingShifts.Where(es => !newShifts.Any(ns => ns.shift_id == es.shift_id)).ToList();

                    using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        foreach (PersonShift p in upsert)
                        {
                            p.last_update = DateTime.Now;
                            p.last_user = CurrentProfile.LoginUser.person_id;
                            sql.UpSert<PersonShift>(p);
                        }

                        foreach (PersonShift p in insert)
                        {
                            p.person_id = personID;
                            p.company_id = companyID;
                            p.last_update = DateTime.Now;
                            p.last_user = CurrentProfile.LoginUser.person_id;
                            p.create_user = CurrentProfile.LoginUser.person_id;
                            p.create_date = DateTime.Now;
                            sql.Insert(p);
                        }

                        foreach (PersonShift p in delete)
                        {
                            // Only is_deleted changes on this path. last_update and last_user keep
                            // their previous values.
                            p.is_deleted = true;
                            sql.UpSert<PersonShift>(p);
                        }
                    }
                }
                else
                {
                    using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        foreach (PersonShift p in existingShifts)
                        {
                            p.is_deleted = true;
                            sql.UpSert<PersonShift>(p);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:UserEdiSaveShifts", "");
            }
        }

        /// <summary>
        /// Returns the logged-in user's non-deleted assignments in their company. Any exception
        /// yields null rather than an empty list, so callers must handle both cases.
        /// </summary>
        public static List<PersonShift> GetShiftsForCurrentUser()
        {
            try
            {
                List<PersonShift> PersonShiftList = null;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    PersonShiftList = sql.Select<PersonShift>(new QueryExtender { Where = " company_id = " + CurrentProfile.LoginUser.company + " and person_id = " + CurrentProfile.LoginUser.person_id + " and is_deleted = false" }, false);
                }

                return PersonShiftList;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The person comes from the argument, but the company still comes from the logged-in user.
        /// Any exception returns null.
        /// </summary>
        public static List<PersonShift> GetShiftsForUserByID(int person_id)
        {
            try
            {
                List<PersonShift> PersonShiftList = null;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    PersonShiftList = sql.Select<PersonShift>(new QueryExtender { Where = " company_id = " + CurrentProfile.LoginUser.company + " and person_id = " + person_id + " and is_deleted = false" }, false);
                }

                return PersonShiftList;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Creates or updates one shift in the logged-in user's company. A shift_id of 0 or less
        /// counts as new and gets creation stamps. A shift whose start_time equals end_time is
        /// rejected with null. Otherwise the method looks up matching rows and upserts only when
        /// none exist or exactly one with the same id exists.
        /// </summary>
        public Shift AddUpdateShift(Shift sh)
        {
            try
            {
                if (sh.shift_id <= 0)
                {
                    sh.create_date = DateTime.Now;
                    sh.create_user = CurrentProfile.LoginUser.person_id;
                    sh.create_time = DateTime.Now.TimeOfDay;
                }

                // This check runs after the create stamps are set, so a rejected new shift still
                // comes back to the caller with create_date, create_user and create_time modified.
                if (sh.start_time == sh.end_time){ return null; }

                // The filter pairs company_id with the shift's own id, both as strings. A new
                // shift with id 0 is therefore looked up as shift_id "0".
                PagingExtender pagingExtenderpoiCategory = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                         {
                             new FilterNode(""){key="company_id", mark="equals", value=CurrentProfile.LoginUser.company.ToString()},
                             new FilterNode(""){key="shift_id", mark="equals", value=sh.shift_id.ToString()}
                         },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()

                };


                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<Shift> Existing_sh = sql.Select<Shift>(pagingExtenderpoiCategory.GetExtender<Shift>(), false);
                    
                    // The second condition confirms that the single stored match is the shift
                    // being saved. Two or more matches fall to the else branch and return null.
                    if (Existing_sh.Count == 0 || (Existing_sh.Count == 1 && sh.shift_id == Existing_sh[0].shift_id))
                    {
                        sh.last_update = DateTime.Now;
                        sh.last_user = CurrentProfile.LoginUser.person_id;
                        sh.last_time = DateTime.Now.TimeOfDay;
                        // For an existing shift, the caller's create_user is replaced by the
                        // stored value. create_date and create_time are left as the caller sent
                        // them.
                        if (Existing_sh.Count != 0) { sh.create_user = Existing_sh[0].create_user;  }

                        return sql.UpSert<Shift>(sh);
                    }
                    else { return null; }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiManager:AddUpdatePoiType", "");
                return null;
            }
        }

        /// <summary>
        /// Saves each shift through AddUpdateShift, which opens its own connection per item. Items
        /// that come back null are dropped, so the result can be shorter than the input and does
        /// not say which items failed. A null list throws in the foreach and returns null after
        /// logging.
        /// </summary>
        public List<Shift> AddUpdateShifts(List<Shift> sh)
        {
            try
            {
                var updatedShfiList = new List<Shift>();
                using (new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (Shift p in sh)
                    {
                        var updatedShift = AddUpdateShift(p);
                        if (updatedShift != null) { updatedShfiList.Add(updatedShift); }
                    }
                }

                return updatedShfiList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiManager:AddUpdateShifts", "");
                return null;
            }
        }

        /// <summary>
        /// Deletes a shift only if the lookup finds it in the logged-in user's company. The delete
        /// receives the caller's object, not the looked-up row. The declared return type is object:
        /// it is the Delete result on a match and the boolean false otherwise or on error.
        /// </summary>
        public object DeleteShift(Shift sh)
        {
            try
            {
                PagingExtender pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                         {
                             new FilterNode(""){key="company_id", mark="equals", value=CurrentProfile.LoginUser.company.ToString()},
                             new FilterNode(""){key="shift_id", mark="equals", value=sh.shift_id.ToString()}
                         },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()

                };

                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The true argument requests a single Shift, which is compared to null below.
                    // A null result is treated as nothing to delete.
                    Shift existing = sql.Select<Shift>(pagingExtender.GetExtender<Shift>(), true);
                    if (existing != null)
                    {
                        return sql.Delete<Shift>(sh);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiManager:DeleteShift", "");
                return false;
            }
        }


        /// <summary>
        /// Creates or updates one person-to-shift assignment from a view object. The PersonShift is
        /// built from the view with the company forced to the logged-in user's. It creates a row
        /// when shift_person_id is 0 or less and nothing matches. It updates when exactly one row
        /// with the same id matches, and returns null in every other case.
        /// </summary>
        public PersonShiftView AddUpdateUserInShift(PersonShiftView psv)
        {
            try
            {
                PagingExtender pagingExtenderpoiCategory = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                         {
                             new FilterNode(""){key="company_id", mark="equals", value=CurrentProfile.LoginUser.company.ToString()},
                             new FilterNode(""){key="shift_person_id", mark="equals", value=psv.shift_person_id.ToString()}
                         },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()

                };

                var ps = new PersonShift();
                ps.last_user = CurrentProfile.LoginUser.person_id;
                ps.last_update = DateTime.Now;
                ps.company_id = CurrentProfile.LoginUser.company;
                ps.person_id = psv.person_id;
                ps.shift_id = psv.shift_id;
                ps.shift_person_id = psv.shift_person_id;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<PersonShift> eps = sql.Select<PersonShift>(pagingExtenderpoiCategory.GetExtender<PersonShift>(), false);
                    if (eps.Count == 0 && psv.shift_person_id <= 0)
                    {
                        ps.create_user = CurrentProfile.LoginUser.person_id;
                        ps.create_date = DateTime.Now;
                        ps = sql.UpSert<PersonShift>(ps);
                        // The id produced by the upsert is copied back, so the caller's view now
                        // identifies the stored row.
                        psv.shift_person_id = ps.shift_person_id;
                        return psv;
                    }else if(eps.Count == 1 && psv.shift_person_id == eps[0].shift_person_id)
                    {
                        // ps was built fresh, so without these two lines it would carry default
                        // create values into the upsert and overwrite the stored ones.
                        ps.create_date = eps[0].create_date;
                        ps.create_user = eps[0].create_user;
                        ps = sql.UpSert<PersonShift>(ps);
                        // Returns the caller's view unchanged, not the upserted entity.
                        return psv;
                    }
                    else { return null; }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ShiftManager:AddUpdateUserInShift", "");
                return null;
            }
        }
        /// <summary>
        /// Runs AddUpdateUserInShift for each view and collects only the non-null results. Each
        /// call opens its own connection. Any exception escaping the loop returns null after
        /// logging.
        /// </summary>
        public List<PersonShiftView> AddUpdateUsersInShift(List<PersonShiftView> suv)
        {
            try
            {
                var updatedShiftUserList = new List<PersonShiftView>();
                using (new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (PersonShiftView pv in suv)
                    {
                        var updatedShiftUser = AddUpdateUserInShift(pv);
                        if (updatedShiftUser != null) { updatedShiftUserList.Add(updatedShiftUser); }
                    }
                }

                return updatedShiftUserList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ShiftManager:AddUpdateUsersInShift", "");
                return null;
            }
        }
        /// <summary>
        /// Soft-deletes an assignment by setting is_deleted and refreshing last_update and
        /// last_user. Only shift_id_person and the logged-in company identify the row, and the
        /// other fields of the argument are ignored. Returns false when no row matches or on error.
        /// </summary>
        public bool DeleteUserInShift(PersonShift ps)
        {
            try
            {
                PagingExtender pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                         {
                             new FilterNode(""){key="company_id", mark="equals", value=CurrentProfile.LoginUser.company.ToString()},
                             new FilterNode(""){key="shift_person_id", mark="equals", value=ps.shift_person_id.ToString()}
                         },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()

                };

                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The lookup does not filter on is_deleted, so an assignment that is already
                    // deleted is found again, stamped again, and reported as true.
                    PersonShift eps = sql.Select<PersonShift>(pagingExtender.GetExtender<PersonShift>(), true);
                    if (eps != null)
                    {
                        eps.is_deleted = true;
                        eps.last_update = DateTime.Now;
                        eps.last_user = CurrentProfile.LoginUser.person_id;
                        sql.Update(eps);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ShiftManager:DeleteUserShift", "");
                return false;
            }
        }
        /// <summary>
        /// Returns the shifts whose company_id equals the given login's company, or null after
        /// logging an error. Unlike most methods here, the company comes from the argument, not
        /// from CurrentProfile.
        /// </summary>
        public List<Shift> GetShiftsByCompanyID(LoginInfo loginUser)
        {
            try
            {
                PagingExtender pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                         {
                             new FilterNode(""){key="company_id", mark="equals", value=loginUser.company.ToString()}
                         },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()

                };

                List<Shift> shiftList = null;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    shiftList = sql.Select<Shift>(pagingExtender.GetExtender<Shift>(), false);
                }

                return shiftList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ShiftManager:Shifts", "");
                return null;
            }
        }
        /// <summary>
        /// Builds dropdown entries from company_shift for the given login's company, mapping each
        /// row's id to value and its description to text. Any failure returns null after logging.
        /// </summary>
        public List<POCOs.Generic_DropdownList> SearchShiftsByCompanyID(LoginInfo LoginUser, string language = "en") 
        {
            try
            {
                List<POCOs.Generic_DropdownList> sList = new List<POCOs.Generic_DropdownList>();
                string stmt = string.Format(@"SELECT shift_id as id, description from company_shift WHERE company_id = {0}", LoginUser.company);

                List<Generic_ListItemCustom> personRecognitionList;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    personRecognitionList = sql.Query<Generic_ListItemCustom>(stmt);
                }

                foreach (Generic_ListItemCustom p in personRecognitionList)
                {
                    POCOs.Generic_DropdownList newPR = new POCOs.Generic_DropdownList();
                    newPR.text = p.description;
                    newPR.value = p.id;
                    sList.Add(newPR);
                }
                return sList.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchShiftsByCompanyID", "");
                return null;
            }
        }
        /// <summary>
        /// Returns the ids of the company's shifts that the person holds through non-deleted
        /// person_shift rows. The subquery filters assignments only by person and is_deleted, so
        /// the company restriction comes from company_shift. For example, if the person has an
        /// active row for shift 4, a deleted row for shift 5, and the company owns both, the result
        /// is [4].
        /// </summary>
        public List<int> SearchPersonShifts(LoginInfo LoginUser, int person_id)
        {
            try
            {
                string stmt = string.Format(@"select cs.shift_id as id from company_shift cs where company_id = {0} AND cs.shift_id IN (SELECT ps.shift_id from person_shift ps where person_id = {1} and is_deleted = false)"
                    , LoginUser.company, person_id);

                List<int> ids;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    ids = sql.Query<int>(stmt);
                }

                return ids.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchPersonShifts", "");
                return null;
            }
        }
    }
}
