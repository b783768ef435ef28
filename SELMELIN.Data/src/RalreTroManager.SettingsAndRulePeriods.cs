/*
 * Reads and writes company settings, employee working hours, rule periods and the rule parameters
 * attached to periods, each call opening its own PostgreSQL SQLExecute. Most lookups build a
 * PagingExtender of equality filters that GetExtender turns into a query, while writes go through
 * UpSert, Insert or Delete. Several methods take the company and user from
 * CurrentProfile.LoginUser rather than from parameters, so they act only for the logged-in user's
 * company. Periods link to parameters through rule_period_id: CopyRules clones one period's
 * parameters into another, and a period that any parameter points at cannot be deleted. Every
 * method catches all exceptions, logs them with ErrorHandler and returns null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Binarytree.Data.Extenders;
using Binarytree.Data;
using System.Data.SqlClient;
using Npgsql;
using Npgsql.Schema;
using NpgsqlTypes;
using System.Data;
using System.Security.Policy;
using BarcodeLib;
using C1.C1Excel;
using SELMELIN.POCOs;
using System.Runtime.Serialization.Json;
using RestSharp;
using Newtonsoft.Json;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data;
using SELMELIN.Utilities;
using System.ComponentModel.DataAnnotations.Schema;
using Binarytree.Data.Configuration;
using SELMELIN.POCOs.Company;

namespace SELMELIN.Data
{
    public partial class RalreTroManager
    {
        /// <summary>
        /// Returns the company's settings row and creates it with defaults on first access, so a
        /// null result comes only from a caught exception or an insert that yields nothing.
        /// </summary>
        public RalreTroSettings GetRalreTroSettingsByCompanyID(int id)
        {
            try
            {
                PagingExtender pagingExtender = new PagingExtender();
                pagingExtender.totalPages = 1;
                pagingExtender.totalRows= 1;
                pagingExtender.pageIndex = 0;
                pagingExtender.pageSize = 10;
                pagingExtender.filter = new List<FilterNode>() { new FilterNode() { key = "company_id", mark = "equals", value = id.ToString() } };
                pagingExtender.sort = new List<SortNode>();
                pagingExtender.quickFilter = new List<FilterNode>();

                using (SQLExecute sqlEx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The lookup uses the company id passed in, and a missing row is created for
                    // that same company.
                    RalreTroSettings settings = sqlEx.Select<RalreTroSettings>(pagingExtender.GetExtender<RalreTroSettings>(Binarytree.Data.Enums.dbType.PostgreSQL), true);
                    // No row matched, so defaults are written: a platts edit window of 5, an admin
                    // edit window of 12, USD input, 2 result decimals and mandatory platt files.
                    // The row returned by Insert is handed back instead of the unsaved object.
                    if (settings == null)
                    {
                        RalreTroSettings newSettings = new RalreTroSettings();
                        newSettings.company_id = id;
                        // settings_id starts at -1, the same value CopyRules gives param_id on the
                        // rows it inserts.
                        newSettings.settings_id = -1;
                        newSettings.platts_edit_time_window = 5;
                        newSettings.input_currency = "USD";
                        newSettings.results_decimal_precision = 2;
                        newSettings.platt_files_mandatory = true;
                        newSettings.admin_edit_time_window = 12;

                        settings = sqlEx.Insert<RalreTroSettings>(newSettings);
                        return settings;
                    }

                    return settings;                   
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:GetRalreTroSettingsByCompanyID", "");
                return null;
            }
        }

        /// <summary>
        /// Saves with UpSert and returns whatever UpSert returns, which replaces the caller's
        /// reference; null means the save threw and was logged.
        /// </summary>
        public RalreTroSettings AddUpdateRalreTroManagementSettings(RalreTroSettings settings)
        {
            try
            {
                using (SQLExecute sqlEx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    settings = sqlEx.UpSert<RalreTroSettings>(settings);
                }

                return settings;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:AddUpdateRalreTroManagementSettings", "");
                return null;
            }
        }
        /// <summary>
        /// Stamps audit fields and saves one working-hours record. A record_id of 0 counts as new,
        /// so only then are create_date and create_user set; last_update, last_user and company_id
        /// are overwritten on every call, so the companyID argument replaces any company already on
        /// the record.
        /// </summary>
        public SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours AddUpdateEmployeeWorkHours(SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours empWorkHours, int personID, int companyID)
        {
            try
            {
                if (empWorkHours.record_id == 0)
                {
                    empWorkHours.create_date = DateTime.Now;
                    empWorkHours.create_user = personID;
                }

                empWorkHours.last_update = DateTime.Now;
                empWorkHours.last_user = personID;
                empWorkHours.company_id = companyID;


                using (SQLExecute sqlEx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    empWorkHours = sqlEx.UpSert<SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours>(empWorkHours);
                }

                return empWorkHours;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:AddUpdateEmployeeWorkHours", "RecordID" + empWorkHours.record_id);
                return null;
            }
        }
        /// <summary>
        /// Saves each record through AddUpdateEmployeeWorkHours, which opens its own connection and
        /// catches its own errors. A failed record comes back null and is left out, so three inputs
        /// with the second failing return two items. The whole call returns null only when
        /// something outside those per-item saves throws.
        /// </summary>
        public List<SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours> AddUpdateEmployeesWorkHours(List<SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours> empWorkHours, int personID, int companyID)
        {
            // Counts items started so the catch can name the record in progress; it stays 0 if the
            // loop never begins.
            int index = 0;

            try
            {
                List<SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours> result = new List<SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours>();
                using (SQLExecute sqlEx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var item in empWorkHours)
                    {
                        index++;
                        var empWorkHour = AddUpdateEmployeeWorkHours(item, personID, companyID);

                        if (empWorkHour != null)
                        {
                            result.Add(empWorkHour);
                        }
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                // index is one past the current item, so a failure at index 3 logs
                // empWorkHours[2]; the index > 0 check avoids reading position -1 when the failure
                // happens before the first item.
                ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:AddUpdateEmployeesWorkHours", "RecordID:" + (index > 0 ? empWorkHours[index-1].record_id.ToString() : string.Empty));
                return null;
            }
        }

        /// <summary>
        /// Passes on Delete's bool; an exception is logged with the record id and reported as
        /// false.
        /// </summary>
        public bool DeleteEmployeeWorkingHours(SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours empWorkHours)
        {
            try
            {
                using (SQLExecute sqlEx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlEx.Delete<SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours>(empWorkHours);
                    
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:DeleteEmployeeWorkingHours", "RecordID: " + empWorkHours.record_id);
                return false;
            }
        }
        /// <summary>
        /// Lists the company's working-hours rows with a company_id filter and no sort set; null,
        /// not an empty list, signals a caught error.
        /// </summary>
        public List<SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours> GetEmployeeWorkHours(int company_id)
        {
            try
            {
                PagingExtender pagingExtender = new PagingExtender();
                pagingExtender.totalPages = 1;
                pagingExtender.totalRows = 1;
                pagingExtender.pageIndex = 0;
                pagingExtender.pageSize = 10;
                pagingExtender.filter = new List<FilterNode>() {
                    new FilterNode() { key = "company_id" , mark= "equals", value=company_id.ToString() },                    
                };
                pagingExtender.quickFilter = new List<FilterNode>();

                List<SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours> result = new List<SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours>();


                using (SQLExecute sqlEx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sqlEx.Select<SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours>(pagingExtender.GetExtender<SELMELIN.POCOs.Company.CompanyEmployeeWorkingHours>(Binarytree.Data.Enums.dbType.PostgreSQL));

                }

                return result;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:GetBatchIds", company_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Saves a rule period only when it does not start inside the company's latest period. A
        /// period_id below zero counts as new and gets create stamps from the logged-in user. The
        /// save goes ahead when the latest period is this same one, when its end date is strictly
        /// before the new valid_from, or when the company has no periods yet.
        /// </summary>
        public RalreTroRulePeriod AddUpdateRalreTroRulePeriod(RalreTroRulePeriod rulePeriod)
        {
            try
            {
                if (rulePeriod.period_id < 0)
                {
                    rulePeriod.create_date = DateTime.Now;
                    rulePeriod.create_time = DateTime.Now.TimeOfDay;
                    // The creator comes from CurrentProfile, not from a parameter.
                    rulePeriod.create_user = CurrentProfile.LoginUser.person_id;
                }

                PagingExtender paging = new PagingExtender();
                paging.totalPages = 1; paging.totalRows = 1; paging.pageIndex = 0; paging.pageSize = 10;
                paging.filter = new List<FilterNode>() { new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() } };
                paging.sort = new List<SortNode>();
                paging.quickFilter = new List<FilterNode>();

                // The latest period of the user's company decides whether this one overlaps. The
                // paging built above is not used by this query.
                QueryExtender query = new QueryExtender()
                {
                    Where = @"company_id = @company_id and valid_until = (select MAX(valid_until)
                                                           from company_hsoilrule_period where company_id = @company_id)"
                };
                query.Parameters.Add("@company_id", CurrentProfile.LoginUser.company);

                using (SQLExecute sqlEx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    RalreTroRulePeriod result = sqlEx.Select<RalreTroRulePeriod>(query, true);
                    
                    if (result != null)
                    {
                        // Only dates are compared. If the latest period ends on day D, a
                        // valid_from of D+1 gives a negative compare and saves, while a valid_from
                        // of D gives zero and is not saved. A matching period_id lets the latest
                        // period itself be edited past this check.
                        if (result.period_id == rulePeriod.period_id || DateTime.Compare(result.valid_until.Date, rulePeriod.valid_from.Date) < 0)
                        {
                            rulePeriod.last_user = CurrentProfile.LoginUser.person_id;
                            rulePeriod.last_time = DateTime.Now.TimeOfDay;
                            rulePeriod.last_update = DateTime.Now;
                            return sqlEx.UpSert<RalreTroRulePeriod>(rulePeriod);
                        }
                        
                        // The overlapping period is returned to the caller unchanged and nothing
                        // is written; its last_user and update stamps are not set either.
                        return rulePeriod;
                    }
                        

                    // The company has no period yet, so the first one is saved without the overlap
                    // check and without the last-update stamps set above.
                    return sqlEx.UpSert<RalreTroRulePeriod>(rulePeriod);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:AddUpdateRalreTroRulePeriod", "");
                return null;
            }
        }
        /// <summary>
        /// Loads one period by id with no company filter, unlike DeleteRalreTroRulePeriod; the
        /// other single-row lookups here treat a null from Select as no match.
        /// </summary>
        public RalreTroRulePeriod GetRulePeriodByID(int periodID)
        {
            try
            {
                PagingExtender paging = new PagingExtender();
                paging.totalPages = 1; paging.totalRows = 1; paging.pageIndex = 0; paging.pageSize = 10;
                paging.filter = new List<FilterNode>() { new FilterNode() { key = "period_id", mark = "equals", value = periodID.ToString() } };
                paging.sort = new List<SortNode>();
                paging.quickFilter = new List<FilterNode>();

                using (SQLExecute sqlEx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlEx.Select<RalreTroRulePeriod>(paging.GetExtender<RalreTroRulePeriod>(Binarytree.Data.Enums.dbType.PostgreSQL), true);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:GetRulePeriodByID", string.Empty);
                return null;
            }
        }
        /// <summary>
        /// Copies every parameter of periodFromID in the logged-in user's company into periodToID
        /// as new rows and returns, boxed as object, how many inserts yielded a row; on error null
        /// takes the count's place.
        /// </summary>
        public object CopyRules(int periodFromID, int periodToID)
        {
            var cnt = 0;
            try
            {
                PagingExtender paging = new PagingExtender();
                paging.totalPages = 1; paging.totalRows = 1; paging.pageIndex = 0; paging.pageSize = 10;
                paging.filter = new List<FilterNode>() {
                    new FilterNode() { key = "rule_period_id", mark = "equals", value = periodFromID.ToString() }, 
                    new FilterNode(){ key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString()} 
                };
                paging.sort = new List<SortNode>();
                paging.quickFilter = new List<FilterNode>();

                using (SQLExecute sqlEx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {                   
                    List<RalreTroParam> result = sqlEx.Select<RalreTroParam>(paging.GetExtender<RalreTroParam>(Binarytree.Data.Enums.dbType.PostgreSQL));
                    foreach (var item in result)
                    {
                        // Each copy keeps the code, fuel, oiler, port, company and enabled flag,
                        // but resets param_value to 0.00, recalculate to 0 and param_id to -1, and
                        // stamps both create and last fields with the current user; last_update
                        // holds only the date.
                        RalreTroParam param = new RalreTroParam()
                        {
                            company_id = item.company_id,
                            create_date = DateTime.Now,
                            create_time = DateTime.Now.TimeOfDay,
                            create_user = CurrentProfile.LoginUser.person_id,
                            fuel_id = item.fuel_id,
                            last_time = DateTime.Now.TimeOfDay,
                            last_update = DateTime.Now.Date,
                            last_user = CurrentProfile.LoginUser.person_id,
                            oiler_id =item.oiler_id,
                            param_code = item.param_code,
                            param_id = -1,
                            param_value = 0.00m,
                            port_id = item.port_id,
                            rule_period_id = periodToID,
                            recalculate = 0,
                            enabled = item.enabled
                        };
                        

                        // An Insert that returns null is not counted, so two source rows with one
                        // null insert give a count of 1.
                        if(sqlEx.Insert<RalreTroParam>(param) != null)
                        {
                            cnt++;
                        }
                    }

                    return cnt;
                }
            }
            catch(Exception e)
            {
                // Rows inserted before the exception are not removed here; the logged cnt shows
                // how many were done.
                ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:CopyRules", "From: " + periodFromID + "~~ To: " + periodToID +"~~ Done: " +cnt);
                return null;
            }
        }
        /// <summary>
        /// Lists the company's periods with the highest period_id first, through the descending
        /// sort on period_id; the dynamic local still holds the list Select returned.
        /// </summary>
        public List<RalreTroRulePeriod> GetPeriodsByCompanyId(int companyID)
        {
            try
            {
                List<SortNode> pSort = new List<SortNode>() { new SortNode() { key = "period_id", order = Binarytree.Data.Enums.dbSortDirection.DESC } };

                PagingExtender paging = new PagingExtender();
                paging.totalPages = 1; paging.totalRows = 1; paging.pageIndex = 0; paging.pageSize = 10;
                paging.filter = new List<FilterNode>() { new FilterNode() {  key = "company_id", mark="equals", value= companyID.ToString()} };
                paging.sort = pSort;
                paging.quickFilter = new List<FilterNode>();


                using (SQLExecute sqlEx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dynamic result = sqlEx.Select<RalreTroRulePeriod>(paging.GetExtender<RalreTroRulePeriod>(Binarytree.Data.Enums.dbType.PostgreSQL));
                    
                    return result;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:GetPeriodsByCompanyId", string.Empty);
                return null;
            }
        }
        /// <summary>
        /// Deletes a period of the logged-in user's company after archiving it to the history
        /// table, but returns false while any parameter row still points at the period, such as
        /// rules copied in by CopyRules.
        /// </summary>
        public bool DeleteRalreTroRulePeriod(int rulePeriodId)
        {
            try
            {
                PagingExtender paging = new PagingExtender();
                paging.totalPages = 1; paging.totalRows = 1; paging.pageIndex = 0; paging.pageSize = 10;
                paging.filter = new List<FilterNode>() { 
                    new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() },
                    new FilterNode() { key = "period_id", mark = "equals", value = rulePeriodId.ToString() }
                };
                paging.sort = new List<SortNode>();
                paging.quickFilter = new List<FilterNode>();
                
                using (SQLExecute sqlEx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    RalreTroRulePeriod existingRulePeriod = sqlEx.Select<RalreTroRulePeriod>(paging.GetExtender<RalreTroRulePeriod>(Binarytree.Data.Enums.dbType.PostgreSQL), true);

                    // All parameter rows are loaded without a filter and searched in memory for
                    // one with this rule_period_id; a match blocks the delete.
                    List<RalreTroParam> ruleParams = sqlEx.Select<RalreTroParam>();
                    var isCopied = ruleParams.Find(x => x.rule_period_id == rulePeriodId);
                    if (isCopied != null)
                    {
                        return false;
                    }


                    // The history row is written before the delete and records action_type delete,
                    // the deleting user in deleted_by, and the period's own create fields and
                    // last_user.
                    sqlEx.Insert<RalreTroRulePeriod_Hist>(new RalreTroRulePeriod_Hist()
                    {
                        action_type = "delete",
                        code = existingRulePeriod.code,
                        company_id = existingRulePeriod.company_id,
                        create_date = existingRulePeriod.create_date,
                        create_time = existingRulePeriod.create_time,
                        create_user = existingRulePeriod.create_user,
                        deleted_by = CurrentProfile.LoginUser.person_id,
                        description = existingRulePeriod.description,
                        last_time = DateTime.Now.TimeOfDay,
                        last_update = DateTime.Now.Date,
                        last_user = existingRulePeriod.last_user,
                        period_id = existingRulePeriod.period_id,
                        valid_from = existingRulePeriod.valid_from,
                        valid_until = existingRulePeriod.valid_until
                    });
                    // Delete's result is not checked; reaching this line returns true.
                    sqlEx.Delete<RalreTroRulePeriod>(existingRulePeriod);

                    return true;
                }
            }
            catch (Exception e)
            {
                // If no period matched the id and company, reading existingRulePeriod's fields
                // throws and ends here as false, as does any query error.
                ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:DeleteRalreTroRulePeriod", string.Empty);
                return false;
            }
        }

    }
}
