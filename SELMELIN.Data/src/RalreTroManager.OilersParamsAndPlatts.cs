/*
 * Saves, deletes and loads oilers, rule parameters and daily platts rows for the logged-in user's
 * company, through SQLExecute and PagingExtender filters. Each save first queries for rows that
 * would clash on a code or key combination, and writes only when none exist or the single match is
 * the entry itself. Audit fields (create_*, last_*) come from the clock and from
 * CurrentProfile.LoginUser, and CurrentProfile.LoginUser.company scopes most lookups. Errors
 * inside each try block are logged through ErrorHandler and become null or false, so callers
 * cannot tell a failure from a rejected write by the return value alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.Extenders;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class RalreTroManager
    {
        /// <summary>
        /// Upserts one oiler unless another oiler in the same company already has the same code,
        /// and returns the UpSert result or null.
        /// </summary>
        public Oiler AddUpdateOiler(Oiler OilerEntry)
        {
            try
            {
                // A create_user of zero or less marks the entry as never saved, so the creation
                // stamp is filled only then and an existing record keeps its creator.
                if (OilerEntry.create_user <= 0)
                {
                    OilerEntry.create_date = DateTime.Now;
                    OilerEntry.create_time = DateTime.Now.TimeOfDay;
                    OilerEntry.create_user = CurrentProfile.LoginUser.person_id;
                }

                // Looks up oilers of the current company whose oiler_code equals the entry's code,
                // lowercased before it is sent as the filter value; a null oiler_code throws here
                // and ends in the catch.
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                        new FilterNode {key = "oiler_code", mark = "equals", value = OilerEntry.oiler_code.ToLower().ToString()},
                        new FilterNode {key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute s = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<Oiler> exist = s.Select<Oiler>(extender.GetExtender<Oiler>(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo().DatabaseType), false);
                    // The write is allowed when no oiler has the code, or exactly one does and it
                    // is this same record (an edit that keeps its code). Two or more matches
                    // always return null, even if one of them is this entry.
                    if (exist.Count == 0 ||  (exist.Count == 1 && OilerEntry.oiler_id == exist[0].oiler_id))
                    {
                        OilerEntry.last_time = DateTime.Now.TimeOfDay;
                        OilerEntry.last_update = DateTime.Now;
                        OilerEntry.last_user = CurrentProfile.LoginUser.person_id;
                        return s.UpSert<Oiler>(OilerEntry);
                    }

                    // Null here means the code is taken by a different oiler; the catch below also
                    // returns null, so the two cases look the same to the caller.
                    return null;
                }
            }
            catch (Exception ex)
            {   // log errors - if any
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:AddUpdateOiler", "");
                return null;
            }
        }

        /// <summary>
        /// Runs AddUpdateOiler for each entry in order and collects the non-null results, so
        /// rejected or failed entries are dropped silently and the output can be shorter than the
        /// input with no sign of which ones were skipped.
        /// </summary>
        public List<Oiler> AddUpdateOilers(List<Oiler> OilerEntries)
        {
            try
            {
                List<Oiler> addedOilers = new List<Oiler>();

                using (SQLExecute s = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var oiler in OilerEntries)
                    {
                        // AddUpdateOiler catches its own exceptions and returns null, so one bad
                        // entry does not stop the loop.
                        Oiler addedOiler = AddUpdateOiler(oiler);
                        if (addedOiler != null)
                        {
                            addedOilers.Add(addedOiler);
                        }
                    }
                }
                return addedOilers;
            }
            catch (Exception ex)
            {   // log errors - if any
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:AddUpdateOilers", "");
                // Reached on a null list, for example; then the caller gets null rather than an
                // empty list.
                return null;
            }
        }

        /// <summary>
        /// Deletes an oiler only when no rule archive row matches its id, returning false when one
        /// does or when an error is logged.
        /// </summary>
        public bool DeleteOiler(Oiler OilerEntry)
        {
            try
            {
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                        new FilterNode {key = "oiler_id", mark = "equals", value = OilerEntry.oiler_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute s = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Uses the single-record form of Select (flag true) against the rule archive
                    // with the oiler_id filter, so any archived rule that refers to this oiler
                    // blocks the delete.
                    RalreTroRuleArchive exist = s.Select<RalreTroRuleArchive>(extender.GetExtender<RalreTroRuleArchive>(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo().DatabaseType), true);

                    if (exist != null)
                        return false;
                    else
                        return s.Delete<Oiler>(OilerEntry);
                }

            }
            catch (Exception ex)
            {   // log errors - if any
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:DeleteOiler", "");
                return false;
            }
        }


        /// <summary>
        /// Upserts a rule parameter after two uniqueness checks, and returns the saved entry, a
        /// marker object with param_id -1 or -2, or null on error.
        /// </summary>
        public RalreTroParam AddUpdateRalreTroParam(RalreTroParam ParamEntry)
        {
            try
            {
                // A param_id below 1 means a new parameter. GetRalreTroParamByID hands out
                // templates with param_id 0, which land here.
                if (ParamEntry.param_id < 1)
                {
                    ParamEntry.create_user = CurrentProfile.LoginUser.person_id;
                    ParamEntry.create_time = DateTime.Now.TimeOfDay;
                    ParamEntry.create_date = DateTime.Now.Date;
                }


                // First check: the parameter code must be unique within the company and rule
                // period; the code is lowercased first and throws if null.
                PagingExtender extender1 = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                            new FilterNode {key = "param_code", mark = "equals", value = ParamEntry.param_code.ToLower().ToString()},
                            new FilterNode {key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString()},
							new FilterNode {key = "rule_period_id", mark = "equals", value = ParamEntry.rule_period_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // Second check: the combination of port, oiler, fuel and rule period must not
                // already belong to another parameter in the company.
                PagingExtender extender2 = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                            new FilterNode {key = "port_id", mark = "equals", value = ParamEntry.port_id.ToString()},
                            new FilterNode {key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString()},
                            new FilterNode {key = "oiler_id", mark = "equals", value = ParamEntry.oiler_id.ToString()},
                            new FilterNode {key = "fuel_id", mark = "equals", value = ParamEntry.fuel_id.ToString()},
							new FilterNode {key = "rule_period_id", mark = "equals", value = ParamEntry.rule_period_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute s = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<RalreTroParam> exist = s.Select<RalreTroParam>(extender1.GetExtender<RalreTroParam>(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo().DatabaseType), false);

                    // For example, saving param 5 with a code that param 7 already uses in the
                    // same period gives one match whose id differs, so the method returns param_id
                    // -1 and writes nothing.
                    if (exist.Count == 0 || (exist.Count == 1 && ParamEntry.param_id == exist[0].param_id))
                    {
                        List<RalreTroParam> ruleExist = s.Select<RalreTroParam>(extender2.GetExtender<RalreTroParam>(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo().DatabaseType), false);

                        // Only the first row of the combination lookup is compared with this
                        // entry, so when it is this same parameter the save goes ahead.
                        if (ruleExist.Count == 0 || (ruleExist.Count > 0 && ruleExist[0].param_id == ParamEntry.param_id))
                        {
                            ParamEntry.last_time = DateTime.Now.TimeOfDay;
                            ParamEntry.last_update = DateTime.Now.Date;
                            ParamEntry.last_user = CurrentProfile.LoginUser.person_id;
                            // Setting recalculate to 1 on every save marks the parameter for
                            // recalculation.
                            ParamEntry.recalculate = 1;
                            // The entry is replaced by what UpSert returns, and that object is
                            // what the method returns at the end.
                            ParamEntry = s.UpSert<RalreTroParam>(ParamEntry);
                        }
                        else
                            return new RalreTroParam { param_id = -2 }; // OilBuyRule with the same primary key already exsists
                    }
                    else
                        return new RalreTroParam { param_id = -1 }; // OilBuyRule with the same code exists
                }
                return ParamEntry;
            }
            catch (Exception ex)
            {   // log errors - if any
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:AddUpdateRalreTroParam", "");
                return null;
            }
        }

        /// <summary>
        /// Deletes a rule parameter unless a rule archive row refers to it, and writes a history
        /// row before the delete.
        /// </summary>
        public bool DeleteRalreTroParam(RalreTroParam ParamEntry)
        {
        
            // The extender is built before the try block, so a null ParamEntry throws to the
            // caller instead of being logged and turned into false.
            PagingExtender extender = new PagingExtender
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 10,
                filter = new List<FilterNode> {
                        new FilterNode {key = "rule_id", mark = "equals", value = ParamEntry.param_id.ToString()},
                        new FilterNode {key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString()}
                },
                sort = new List<SortNode>(),
                quickFilter = new List<FilterNode>()
            };

            try
            {
                using (SQLExecute s = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The archive is searched on rule_id against this parameter's param_id. Any
                    // match, in the current company, blocks the delete.
                    List<RalreTroRuleArchive> exist = s.Select<RalreTroRuleArchive>(extender.GetExtender<RalreTroRuleArchive>(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo().DatabaseType), false);
                    if (exist == null || exist.Count == 0)
                    {
                        // The same extender is reused with a new filter to load the stored
                        // parameter, so the history row copies database values, not the possibly
                        // edited entry passed in.
                        extender.filter = new List<FilterNode> {
							new FilterNode {key = "param_id", mark = "equals", value = ParamEntry.param_id.ToString()},
							new FilterNode {key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString()}
						};

						// If no stored parameter matches, selectedParam is null, the property
						// reads below throw, and the catch returns false.
						RalreTroParam selectedParam = s.Select<RalreTroParam>(extender.GetExtender<RalreTroParam>(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo().DatabaseType), true);
                        // The history row keeps the stored creation stamp and last_user, but takes
                        // last_time and last_update from now and records the current user as
                        // deleted_by with action_type "delete".
                        s.Insert<RalreTroParam_Hist>(new RalreTroParam_Hist
						{
							action_type = "delete",
							deleted_by =  CurrentProfile.LoginUser.person_id,
                            company_id = selectedParam.company_id,
                            create_date = selectedParam.create_date,
							param_value = selectedParam.param_value, 
							param_id = selectedParam.param_id, 
							port_id = selectedParam.port_id, 
							param_code = selectedParam.param_code,
							oiler_id = selectedParam.oiler_id,
							last_user =  selectedParam.last_user, 
							last_time =  DateTime.Now.TimeOfDay, 
							create_time =  selectedParam.create_time,
							create_user =  selectedParam.create_user,
							fuel_id =  selectedParam.fuel_id,
							last_calculation =  selectedParam.last_calculation,
							last_update =  DateTime.Now.Date,
							recalculate =  selectedParam.recalculate,
							rule_period_id =  selectedParam.rule_period_id
						});

                        // The history insert has already run at this point, whatever Delete
                        // returns.
                        if (s.Delete<RalreTroParam>(ParamEntry))
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;

                }
            }
            catch (Exception ex)
            {   // log errors - if any
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:DeleteRalreTroParam", "");
                return false;
            }
        }

        /// <summary>
        /// Loads a parameter by id for the current company, or builds a blank template when the id
        /// is negative.
        /// </summary>
        public RalreTroParam GetRalreTroParamByID(int ruleID)
        {
            try
            {

                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                        new FilterNode {key = "param_id", mark = "equals", value = ruleID.ToString()},
                        new FilterNode {key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
     
                // Zero and positive ids go to the database; a missing row gives whatever the
                // single-record Select returns for no match.
                if (ruleID >= 0)
                {
                    using (SQLExecute s = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        return s.Select<RalreTroParam>(extender.GetExtender<RalreTroParam>(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo().DatabaseType), true);
                    }
                }
                else
                {
                    // The template has param_id 0, so passing it unchanged to
                    // AddUpdateRalreTroParam is treated as a new parameter. Zeroed port, oiler and
                    // fuel ids and an empty code are placeholders that take part in both
                    // uniqueness checks.
                    RalreTroParam newRule = new RalreTroParam();
                    newRule.company_id = CurrentProfile.LoginUser.company;
                    newRule.fuel_id = 0;
                    newRule.oiler_id = 0;
                    newRule.param_id = 0;
                    newRule.param_value = 0;
                    newRule.port_id = 0;
                    newRule.param_code = string.Empty;
                    // New templates start with recalculate 1, as every save in
                    // AddUpdateRalreTroParam also sets.
                    newRule.recalculate = 1;
                    newRule.last_calculation = DateTime.Now;
                    newRule.create_date = DateTime.Now;
                    newRule.create_time = DateTime.Now.TimeOfDay;
                    newRule.last_update = DateTime.Now;
                    newRule.last_time = DateTime.Now.TimeOfDay;
                    newRule.create_user = CurrentProfile.LoginUser.person_id;
                    newRule.last_user = CurrentProfile.LoginUser.person_id;
                    return newRule;
                }
            }
            catch (Exception ex)
            {   // log errors - if any
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:GetRalreTroParamByID", "");
                return null;
            }
        }

        /// <summary>
        /// Saves one day's platts prices for the current company. The object return is true when
        /// the date is outside every rule period, false when another record holds that date, the
        /// Update or Insert result on success, or null on error.
        /// </summary>
        public object AddUpdateRalreTroDailyPlatts(RalreTroDailyPlatts plattValues)
        {
            // This period check runs outside the try block, so exceptions from
            // GetPeriodsByCompanyId reach the caller unlogged. Both bounds are inclusive, so a
            // date equal to valid_from or valid_until counts as covered.
            if (!GetPeriodsByCompanyId(CurrentProfile.LoginUser.company).Any(x => x.valid_from <= plattValues.platt_date && x.valid_until >= plattValues.platt_date))
            {
                // True here means nothing was saved, though the success paths below may also
                // return a value that reads as success.
                return true; // means date is out of ranges of the Rule Periods
            }

            // platt_date.ToString() uses the current culture's date format, so the filter value
            // follows that format.
            PagingExtender extender = new PagingExtender
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 10,
                filter = new List<FilterNode> {
                    new FilterNode {key = "platt_date", mark = "equals", value = plattValues.platt_date.ToString()},
                    new FilterNode {key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString()}
                },
                sort = new List<SortNode>(),
                quickFilter = new List<FilterNode>()
            };

            try
            {
                using (SQLExecute s = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    RalreTroDailyPlatts plattExist = s.Select<RalreTroDailyPlatts>(extender.GetExtender<RalreTroDailyPlatts>(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo().DatabaseType), true);
                    // A row for that date with another platts_id wins: at most one record per
                    // company and date, and the new values are discarded.
                    if (plattExist != null && plattExist.platts_id != plattValues.platts_id)
                    {
                        return false; // nothing added;
                    }
                    else if (plattExist != null && plattExist.platts_id == plattValues.platts_id)
                    {
                        // The update changes the stored row, not the passed-in object, so only the
                        // five price fields and the audit stamp change; fixing_price, platt_date
                        // and company_id keep their stored values.
                        plattExist.last_user = CurrentProfile.LoginUser.person_id;
                        plattExist.last_time = DateTime.Now.TimeOfDay;
                        plattExist.last_update = DateTime.Now;
                        plattExist.recalculate = 1;
                        plattExist.fuel_hs = plattValues.fuel_hs;
                        plattExist.fuel_ls = plattValues.fuel_ls;
                        plattExist.gas_oil = plattValues.gas_oil;
                        plattExist.ifo_180_ls = plattValues.ifo_180_ls;
                        plattExist.mgo_01_ld = plattValues.mgo_01_ld;
                        return s.Update<RalreTroDailyPlatts>(plattExist);
                    }
                    else if (plattExist == null)
                    {
                        // The filter is replaced, not extended, so the fixing rate is looked up by
                        // reference_date alone with no company filter.
                        extender.filter = new List<FilterNode> {
                            new FilterNode {key = "reference_date", mark = "equals", value = plattValues.platt_date.ToString()}
                        };
                       
                        FixingRate fixingRate =  s.Select<FixingRate>(extender.GetExtender<FixingRate>(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo().DatabaseType), true);
                        plattExist = new RalreTroDailyPlatts();
                        plattExist.company_id = CurrentProfile.LoginUser.company;
                        plattExist.create_date = DateTime.Now;
                        plattExist.create_time = DateTime.Now.TimeOfDay;
                        plattExist.create_user = CurrentProfile.LoginUser.person_id;
                        // With no fixing rate for that date the new row stores 0 as fixing_price.
                        plattExist.fixing_price = fixingRate == null ? 0 : fixingRate.fixing_price;
                        plattExist.fuel_hs = plattValues.fuel_hs;
                        plattExist.gas_oil = plattValues.gas_oil;
                        plattExist.fuel_ls = plattValues.fuel_ls;
                        plattExist.ifo_180_ls = plattValues.ifo_180_ls;
                        plattExist.mgo_01_ld = plattValues.mgo_01_ld;
                        // last_update is truncated to the date here, while create_date keeps the
                        // full current time.
                        plattExist.last_update = DateTime.Now.Date;
                        plattExist.last_time = DateTime.Now.TimeOfDay;
                        plattExist.last_user = CurrentProfile.LoginUser.person_id;
                        plattExist.recalculate = 1;
                        plattExist.platt_date = plattValues.platt_date;
                        return s.Insert<RalreTroDailyPlatts>(plattExist); // means everything's inserted;
                    }
                    
                    return null;
                }

            }
            catch (Exception ex)
            {   // log errors - if any
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:AddUpdateRalreTroDailyPlatts", "");

                return null;
            }
        }
    }
}
