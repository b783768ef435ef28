/*
 * Keeps the daily fuel price records ("platts") of the logged-in user's company and the files
 * attached to them. Most lookups filter by id or date plus the current login's company, and each
 * opens its own SQLExecute connection; file uploads go through the entity context this.db instead.
 * Deletion rereads the stored row, checks an edit window from the company settings and writes a
 * history copy before removing it. RelativeLatestPlatt and CheckEntriesMissing walk back one day
 * at a time to find the nearest earlier record. FillPlattEntries uses RelativeLatestPlatt to copy
 * the last known prices into each missing day up to a reference date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data.Extenders;
using System.Data;
using SELMELIN.Utilities;

using Binarytree.Data.Enums;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using static System.Web.Configuration.WebConfigurationManager;
using SELMELIN.Data.EntityModels;



namespace SELMELIN.Data
{
    public partial class RalreTroManager
    {

        public bool DeleteRalreTroDailyPlatts(RalreTroDailyPlatts plattValues, int userType)
        {
            // The settings lookup runs outside the try block, so an exception thrown here reaches
            // the caller instead of being logged and turned into false.
            RalreTroSettings settings = GetRalreTroSettingsByCompanyID(CurrentProfile.LoginUser.company);

            var editWindow = 0;
            // A userType of 1 gets the admin window; any other value gets the platts window.
            if(userType == 1)
            {
                editWindow = settings.admin_edit_time_window;
            }
            else
            {
                editWindow = settings.platts_edit_time_window;
            }

            try
            {
                // Rereads the row by id. That lookup also filters on the current company, so an id
                // from another company yields null and the method returns false.
                RalreTroDailyPlatts storedPlatt = GetRalreTroDailyPlattByID(plattValues.platts_id);
                if (storedPlatt == null || storedPlatt.platts_id != plattValues.platts_id)
                {
                    return false;
                }
                // From here on the stored values replace the ones the caller passed, so the
                // history row and the delete reflect database state.
                plattValues = storedPlatt;

                // TimeSpan.Days truncates to whole days. A platt dated 3 days 20 hours ago gives
                // 3, so it can still be deleted with a window of 3. A platt dated in the future
                // gives a negative count and always passes.
                if (((DateTime.Now - plattValues.platt_date).Days <= editWindow))
                {


                    using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // The history snapshot is inserted before the delete on the same
                        // connection. It records who deleted the row and stamps last_update and
                        // last_time with now, while last_user keeps the stored value.
                        exec.Insert<RalreTroDailyPlatts_Hist>(new RalreTroDailyPlatts_Hist
                        {
                            action_type = "delete",
                            company_id = plattValues.company_id,
                            create_date = plattValues.create_date,
                            create_time = plattValues.create_time,
                            create_user = plattValues.create_user,
                            deleted_by = CurrentProfile.LoginUser.person_id,
                            fixing_price = plattValues.fixing_price,
                            fuel_hs = plattValues.fuel_hs,
                            fuel_ls = plattValues.fuel_ls,
                            gas_oil = plattValues.gas_oil,
                            ifo_180_ls = plattValues.ifo_180_ls,
                            last_calculation = plattValues.last_calculation,
                            last_time = DateTime.Now.TimeOfDay,
                            last_update = DateTime.Now.Date,
                            last_user = plattValues.last_user,
                            platt_date = plattValues.platt_date,
                            platts_id = plattValues.platts_id,
                            recalculate = plattValues.recalculate
                        });

                        return exec.Delete(plattValues);
                    }
                }
                else
                {
                    return false;
                }

                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:DeleteRalreTroDailyPlatt", "");
                return false;
            }
        }

        /// <summary>
        /// Returns the single row matching the id and the current company, or null when the query
        /// throws. A negative id skips the database and returns an unsaved template instead.
        /// </summary>
        public RalreTroDailyPlatts GetRalreTroDailyPlattByID(int plattID)
        {
            try
            {
                RalreTroDailyPlatts result;
                PagingExtender pe = new PagingExtender
                {
                    filter = new List<FilterNode>()
                    {
                        new FilterNode { key = "platts_id", mark = "equals", value = plattID.ToString() },
                        new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // Id 0 still goes to the database; only negative ids produce the template.
                if (plattID >= 0)
                {
                    using(SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // Passing true here, where one record is assigned, matches the other
                        // single-record selects in this class; the list query in
                        // PlattsWithAttachement passes false.
                        result = exec.Select<RalreTroDailyPlatts>(pe.GetExtender<RalreTroDailyPlatts>(dbType.PostgreSQL), true);
                    }
                }
                else
                {
                    // The template is dated yesterday, has all four prices at zero and uses
                    // platts_id -1 to mark it as not yet stored.
                    result = new RalreTroDailyPlatts
                    {
                        company_id = CurrentProfile.LoginUser.company,
                        platt_date = DateTime.Now.AddDays(-1),
                        fuel_hs = new decimal(0),
                        fuel_ls = new decimal(0),
                        gas_oil = new decimal(0),
                        ifo_180_ls = new decimal(0),
                        platts_id = -1
                    };
                }

                return result;
            }
            catch(Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:GetRalreTroDailyPlattByID", "");
                return null;
            }
        }

        /// <summary>
        /// Stores at most one file per platt and company. An existing row is updated; otherwise a
        /// new one is added. Returns true on success, and null when the platt lookup returns null
        /// or anything throws.
        /// </summary>
        public Object UploadPlattsFile(Int32 plattsId, String extension, byte[] file)
        {
            try
            {
                // The existence check goes through the company-filtered lookup, so uploads only
                // attach to platts that lookup can see.
                if (GetRalreTroDailyPlattByID(plattsId) == null)
                {
                    return null;
                }

                Int32 companyId = CurrentProfile.LoginUser.company;
                // The using block disposes this.db when it ends. After this call, this manager
                // instance cannot use the context again.
                using (this.db)
                {
                    company_ralretro_platts_files fileEntity = this.db.company_ralretro_platts_files.Where(im => im.platts_id == plattsId && im.company_id == companyId).FirstOrDefault();
                    if (fileEntity != null)
                    {
                        fileEntity.file = file;
                        fileEntity.file_extension = extension;
                        fileEntity.last_update = DateTime.Now;
                        fileEntity.last_user = CurrentProfile.LoginUser.username;
                        // Marking the whole entity Modified makes SaveChanges write every column,
                        // not only the ones changed above.
                        this.db.Entry(fileEntity).State = System.Data.Entity.EntityState.Modified;
                    }
                    else
                    {

                        fileEntity = new company_ralretro_platts_files()
                        {
                            platts_id = plattsId,
                            company_id = CurrentProfile.LoginUser.company,
                            create_date = DateTime.Now,
                            create_user = CurrentProfile.LoginUser.username,
                            last_update = DateTime.Now,
                            last_user = CurrentProfile.LoginUser.username,
                            file = file,
                            file_extension = extension
                        };

                        this.db.company_ralretro_platts_files.Add(fileEntity);
                    }

                    // One SaveChanges commits either the update or the insert chosen above.
                    this.db.SaveChanges();

                    return true;

                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:UploadPlattsFile", "PlattsID: " + plattsId);
                return null;
            }
        }


        /// <summary>
        /// Returns the platts_id of every row in the files table. It applies no id or company
        /// filter, unlike the other lookups here, and returns null on error.
        /// </summary>
        public List<Int32> PlattsWithAttachement()
        {
            try
            {
                List<Int32> result = new List<int>();
                using(SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // A null extender with false selects all rows as a list.
                    List<RalreTroPlattsFile> files = exec.Select<RalreTroPlattsFile>(null, false);
                    foreach (RalreTroPlattsFile row in files)
                    {
                        result.Add(row.platts_id);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:PlattsWithAttachement", string.Empty);
                return null;
            }
        }

        /// <summary>
        /// The same filter on platts_id and company_id is used against both the platts table and
        /// the files table, because both carry those columns. The platt's date is returned through
        /// filesPlattDate.
        /// </summary>
        public RalreTroPlattsFile GetPlattsFile(Int32 PlattsID, ref DateTime filesPlattDate)
        {
            try
            {
                PagingExtender pe = new PagingExtender
                {
                    filter = new List<FilterNode>()
                    {
                        new FilterNode { key = "platts_id", mark = "equals", value = PlattsID.ToString() },
                        new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // When no platt matches, reading platt_date on the null result throws. The
                    // catch then returns null and leaves filesPlattDate as the caller passed it.
                    filesPlattDate = ((RalreTroDailyPlatts)exec.Select<RalreTroDailyPlatts>(pe.GetExtender<RalreTroDailyPlatts>(dbType.PostgreSQL), true)).platt_date;
                    return exec.Select<RalreTroPlattsFile>(pe.GetExtender<RalreTroPlattsFile>(dbType.PostgreSQL), true);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:GetPlattsFile", "PlattsID: " + PlattsID);
                return null;
            }
        }

        /// <summary>
        /// Returns true only when a file row exists for this platt and company. A failed query also
        /// returns false, so an error looks the same as no attachment.
        /// </summary>
        public Boolean hasFileAttached(Int32 PlattsID)
        {
            try
            {
                PagingExtender pe = new PagingExtender
                {
                    filter = new List<FilterNode>()
                    {
                        new FilterNode { key = "platts_id", mark = "equals", value = PlattsID.ToString() },
                        new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    RalreTroPlattsFile attachedFile = exec.Select<RalreTroPlattsFile>(pe.GetExtender<RalreTroPlattsFile>(dbType.PostgreSQL), true);
                    if (attachedFile == null)
                        return false;
                    else
                        return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:GetPlattsImage", "PlattsID: " + PlattsID);
                return false;
            }
        }

        /// <summary>
        /// Finds the closest platt strictly before referenceDate. It checks the previous day first,
        /// then steps back one day per query. It returns null when nothing is found or the query
        /// throws.
        /// </summary>
        public Object RelativeLatestPlatt(DateTime referenceDate)
        {
            try
            {
                // Dates are compared as strings in the current culture's short date pattern ("d"),
                // so the filter value depends on the thread culture.
                PagingExtender pe = new PagingExtender
                {
                    filter = new List<FilterNode>()
                    {
                        new FilterNode { key = "platt_date", mark = "equals", value = referenceDate.AddDays(-1).ToString("d") },
                        new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                RalreTroDailyPlatts lastPlatt;
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    lastPlatt = exec.Select<RalreTroDailyPlatts>(pe.GetExtender<RalreTroDailyPlatts>(dbType.PostgreSQL), true);
                    // The loop runs i from 2 to 259 and stops as soon as a row is found, so the
                    // search reaches at most 259 days back. For reference day 10 it tries day 9,
                    // then 8, 7, and so on.
                    for (int i = 2; ((lastPlatt == null) && (i < 260)); i++)
                    {
                        // Only the first filter node is rewritten in place, so platt_date must
                        // stay first in the filter list.
                        pe.filter[0].value = referenceDate.AddDays(-i).ToString("d");
                        lastPlatt = exec.Select<RalreTroDailyPlatts>(pe.GetExtender<RalreTroDailyPlatts>(dbType.PostgreSQL), true);
                    }
                }


                return lastPlatt;
            }
            catch(Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:RelativeLatestPlatt", "Reference Date: " + referenceDate.ToString("d"));
                return null;
            }
        }

        /// <summary>
        /// Looks up yesterday's platt, then searches back from its date for the previous platt and
        /// counts the empty days between them. It returns a Tuple of that earlier date and the gap,
        /// or false when anything fails.
        /// </summary>
        public Object CheckEntriesMissing()
        {
            try
            {
                PagingExtender pe = new PagingExtender
                {
                    filter = new List<FilterNode>()
                    {
                        new FilterNode { key = "platt_date", mark = "=", value = DateTime.Now.AddDays(-1).ToString() },
                        new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                RalreTroDailyPlatts lastPlatt = null;
                // cont is the day offset of the current query from lastValue's date; it starts at
                // 1 for the day right before.
                Int32 cont = 1;
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // When yesterday has no row, lastPlatt stays null and the Tuple construction
                    // below throws, so the method returns false.
                    RalreTroDailyPlatts lastValue = exec.Select<RalreTroDailyPlatts>(pe.GetExtender<RalreTroDailyPlatts>(dbType.PostgreSQL), true);
                    if (lastValue != null)
                    {
                        pe = new PagingExtender
                        {
                            filter = new List<FilterNode>()
                            {
                                new FilterNode { key = "platt_date", mark = "=", value = lastValue.platt_date.AddDays(-1).ToString() },
                                new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() }
                            },
                            sort = new List<SortNode>(),
                            quickFilter = new List<FilterNode>()
                        };

                        lastPlatt = exec.Select<RalreTroDailyPlatts>(pe.GetExtender<RalreTroDailyPlatts>(dbType.PostgreSQL), true);
                        // Up to 29 more queries follow, with cont ending at 30 at most. If nothing
                        // is found by then, lastPlatt is still null and the method again returns
                        // false.
                        while (( lastPlatt == null) && cont < 30)
                        {
                            cont++;
                            // The filter list is rebuilt each pass rather than edited, so the node
                            // order does not matter here.
                            pe.filter = new List<FilterNode>()
                            {
                                new FilterNode { key = "platt_date", mark = "=", value = lastValue.platt_date.AddDays(-cont).ToString() },
                                new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() }
                            };

                            lastPlatt = exec.Select<RalreTroDailyPlatts>(pe.GetExtender<RalreTroDailyPlatts>(dbType.PostgreSQL), true);
                        }
                    }
                }

                // cont - 1 is the number of empty days. With yesterday on day 10 and the previous
                // row found on day 7, cont reaches 3, and the result is day 7 with 2 missing days
                // (8 and 9).
                return new Tuple<string, Int32>(lastPlatt.platt_date.ToString("d"), cont - 1);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:CheckEntriesMissing", string.Empty);
                return false;
            }
        }

        /// <summary>
        /// Fills each day between the latest earlier platt and refDay with a copy of that platt's
        /// prices. It returns false when RelativeLatestPlatt finds nothing or throws, and when
        /// anything here throws.
        /// </summary>
        public Boolean FillPlattEntries(DateTime refDay)
        {
            try
            {
                RalreTroDailyPlatts lastPlatt = (RalreTroDailyPlatts)RelativeLatestPlatt(refDay);
                if (lastPlatt != null)
                {
                    DateTime desiredDate = lastPlatt.platt_date.AddDays(1);
                    // Days truncates the difference, so refDay itself is never filled. With refDay
                    // on day 10 and the last platt on day 6, desiredDate is day 7 and dif is 3, so
                    // days 7, 8 and 9 are inserted. A last platt on day 9 gives dif 0: nothing is
                    // inserted and the result is still true.
                    Int32 dif = (refDay - desiredDate).Days;

                    PagingExtender pe = new PagingExtender
                    {
                        filter = new List<FilterNode>(),
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()
                    };

                    using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        for(Int32 i=0; i<dif; i++)
                        {
                            // The fixing rate is looked up by reference_date alone, with no
                            // company filter.
                            pe.filter = new List<FilterNode>()
                            {
                                new FilterNode { key = "reference_date", mark = "equals", value = desiredDate.AddDays(i).ToString() }
                            };


                            // A missing rate for that day results in a fixing_price of 0 in the
                            // inserted row.
                            FixingRate rateRes = exec.Select<FixingRate>(pe.GetExtender<FixingRate>(dbType.PostgreSQL), true);

                            // Each filled row copies the fuel prices, including mgo_01_ld, from
                            // the last platt and is created with recalculate set to 1.
                            exec.Insert<RalreTroDailyPlatts>(new RalreTroDailyPlatts
                            {
                                company_id = lastPlatt.company_id,
                                create_date = DateTime.Now,
                                create_time= DateTime.Now.TimeOfDay,
                                create_user = CurrentProfile.LoginUser.person_id,
                                fixing_price = ((rateRes == null) ? 0 : rateRes.fixing_price),
                                fuel_hs = lastPlatt.fuel_hs,
                                platt_date = desiredDate.AddDays(i),
                                fuel_ls = lastPlatt.fuel_ls,
                                gas_oil = lastPlatt.gas_oil,
                                ifo_180_ls = lastPlatt.ifo_180_ls,
                                mgo_01_ld = lastPlatt.mgo_01_ld,
                                last_time = DateTime.Now.TimeOfDay,
                                last_update = DateTime.Now,
                                last_user = CurrentProfile.LoginUser.person_id,
                                recalculate = 1
                            });
                        }
                    }
                    // True only means the loop finished; the results of the individual inserts are
                    // not checked.
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:FillPlattEntries", string.Empty);
                return false;
            }
        }
    }
}
