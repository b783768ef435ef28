/*
 * Loads, validates and writes per-store and per-salesman sales targets for a day, plus the hint
 * rules shown next to them, mostly against PostgreSQL through the SQLExecute helper, with one SQL
 * Server stored procedure for calendar figures. Reads build a PagingExtender with equality filters
 * on store, trndate and sometimes employee, then wrap the selected rows in StoreTarget or
 * SalesmanTarget objects that do their own recalculation. Writes either call database functions
 * such as company_store_target_submit, upsert rows one at a time, or run a set of UPDATE
 * statements inside one transaction. Hint rules are matched in three tiers (store, store group,
 * general) and the highest priority in the first non-empty tier wins. The only state is the
 * injected ApplicationDbContext, handed to the other managers created here, while the company and
 * person of the current login come from CurrentProfile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using SELMELIN.POCOs;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using Dapper;
using SELMELIN.Data.Entity;
using static SELMELIN.Data.Data_Helpers.ConnectionHelpers;
using static SELMELIN.Data.Data_Helpers.ValidationHelpers;
using System.Dynamic;
using System.Globalization;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Company;
using System.IO;
using SELMELIN.Utilities;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using SELMELIN.Utilities.Reporting;
using System.Drawing.Imaging;
using SELMELIN.POCOs.Targets;

namespace SELMELIN.Data
{
    public class TargetsManager
    {

        /// <summary>
        /// Context passed to every PersonManager, CompanyManager and AuthorizationManager this
        /// class creates; the target queries themselves open their own SQLExecute connection from
        /// GetConnectionInfo each time.
        /// </summary>
        private ApplicationDbContext db { get; set; }

        public TargetsManager(ApplicationDbContext dbCtx)
        {
            this.db = dbCtx;
        }
        /// <summary>
        /// Runs the object's own hint-rule validation first and the database overlap check second.
        /// On either failure the same object comes back with IsValid and ValidationResults filled
        /// in, so callers must inspect those rather than test for null. Null is returned only when
        /// UpSert yields nothing or an exception has been logged. The acting person_id and
        /// company_id are passed to UpSert together with the row.
        /// </summary>
        public TargetHintRule SaveTargetHintRule(TargetHintRule obj, int company_id, int person_id, string language, string page_code)
        {
            try
            {

                if (!obj.Validate(language, company_id, ValidationType.Hint_Rule_ValidationType))
                {
                    return obj;
                }

                // ValidateRule queries the database, so it runs after the in-memory validation has
                // passed; a database error inside it returns false, which rejects the save without
                // adding any validation message.
                if (!ValidateRule(obj))
                {
                    return obj;
                }

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    TargetHintRule rule = sql.UpSert<TargetHintRule>(person_id, company_id, obj);

                    if (rule == null)
                    {
                        return null;
                    }

                    return rule;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:SaveTargetHintRule", "");
                return null;
            }
        }

        /// <summary>
        /// Returns 1 whenever no exception occurs, including when obj is null and nothing is
        /// deleted; 0 only means an exception was logged.
        /// </summary>
        public int DeleteTargetHintRule(TargetHintRule obj)
        {
            try
            {
                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    if (obj != null)
                        sql.Delete<TargetHintRule>(obj);
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:DeleteTargetHintRule", "");
                return 0;
            }
        }

        /// <summary>
        /// Fetches a rule by id through a paged select whose single filter is rule_id equals the
        /// given value, and takes the first row. The comma-separated groups and stores columns are
        /// then split into groups_list and stores_list. An empty column gives a list holding one
        /// empty string, not an empty list; a null column makes Split throw, so the method logs and
        /// returns null.
        /// </summary>
        public TargetHintRule GetTargetHintRule(int rule_id)
        {
            try
            {
                PagingExtender extenderTargetHintRule = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode("", "", "", "") { key = "rule_id", mark = "equals", value = rule_id.ToString() } },
                    sort = new List<SortNode> { },
                    quickFilter = new List<FilterNode>() { }
                };

                dynamic data = new ExpandoObject();

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    data = sql.Select<TargetHintRule>(extenderTargetHintRule.GetExtender<TargetHintRule>(dbType.Postgre), false);
                }

                TargetHintRule tr = (data as List<TargetHintRule>).FirstOrDefault();

                if (tr != null)
                {
                    tr.groups_list = tr.groups.Split(',').ToList();
                    tr.stores_list = tr.stores.Split(',').ToList();
                }

                return tr;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:GetTargetHintRule", rule_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Finds stored rules that would clash with obj: same priority and employee_category, a
        /// different rule_id, and a date range overlapping obj's. The result is narrowed further by
        /// shared groups and stores below. Used only by ValidateRule; a null return means the query
        /// or the list handling failed and was logged.
        /// </summary>
        private List<TargetHintRule> GetSimilarTargetHintRules(TargetHintRule obj)
        {
            try
            {

                // Values are placed into the SQL text with string.Format. Excluding obj.rule_id
                // keeps an update of an existing rule from clashing with its own stored row.
                StringBuilder sbWhere = new StringBuilder(string.Format(" priority = {0} and employee_category = {1} and rule_id != {2} ",
                                                                         obj.priority, obj.employee_category, obj.rule_id));

                sbWhere.Append(" and ( ");
                // The three OR branches catch a stored rule that starts inside obj's range, ends
                // inside it, or encloses it. Example: obj runs from day 10 to day 20 of a month; a
                // stored rule from day 1 to day 31 matches only the third branch. Bounds are
                // inclusive, so two ranges sharing a single day count as overlapping.
                sbWhere.Append(string.Format(" (date_from >= '{0}' and date_from <= '{1}') ", obj.date_from.ToString("yyyy-MM-dd"),
                                                                                                obj.date_to.ToString("yyyy-MM-dd")));
                sbWhere.Append(" or ");
                sbWhere.Append(string.Format(" (date_to >= '{0}' and date_to <= '{1}') ", obj.date_from.ToString("yyyy-MM-dd"),
                                                                                                obj.date_to.ToString("yyyy-MM-dd")));
                sbWhere.Append(" or ");
                sbWhere.Append(string.Format(" (date_from <= '{0}' and date_to >= '{1}') ", obj.date_from.ToString("yyyy-MM-dd"),
                                                                                                obj.date_to.ToString("yyyy-MM-dd")));
                sbWhere.Append(" ) ");

                string sql_script = string.Format(@"SELECT rule_id, date_from, date_to, employee_category, groups, stores, hint, priority,
                                                          company_id, create_date, create_user, last_update, last_user
                                                   FROM company_store_target_hint_rule
                                                   where {0}", sbWhere.ToString());

                dynamic data = new ExpandoObject();

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    data = sql.Query<TargetHintRule>(sql_script);
                }

                var _tr = data as List<TargetHintRule>;
                if (_tr != null && _tr.Count() > 0)
                {

                    foreach (var item in _tr)
                    {
                        item.groups_list = item.groups.Split(',').ToList();
                        item.stores_list = item.stores.Split(',').ToList();
                    }

                    // Group and store narrowing apply only when obj names them; a stored rule
                    // survives when it shares at least one group code and then at least one store
                    // code with obj. Example: obj has groups "A" and no stores; a stored rule with
                    // empty groups splits to a list of one empty string and does not clash.
                    // obj.groups_list and obj.stores_list must already be filled by the caller,
                    // otherwise Any throws and the method returns null.
                    if (!String.IsNullOrEmpty(obj.groups))
                    {
                        _tr = _tr.Where(r => r.groups_list.Any(x => obj.groups_list.Any(y => y == x))).ToList();
                    }
                    if (!String.IsNullOrEmpty(obj.stores))
                    {
                        _tr = _tr.Where(r => r.stores_list.Any(x => obj.stores_list.Any(y => y == x))).ToList();
                    }
                }

                return _tr;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:GetTargetHintRules", "");
                return null;
            }
        }

        /// <summary>
        /// Adds one general message and marks obj invalid when any clashing rule exists. A null
        /// from GetSimilarTargetHintRules counts as no clash here, so the save goes ahead.
        /// </summary>
        private bool ValidateRule(TargetHintRule obj)
        {
            try
            {
                bool validateFlag = true;

                var similarRules = GetSimilarTargetHintRules(obj);

                if (similarRules != null && similarRules.Count() > 0)
                {
                    obj.IsValid = false;
                    obj.ValidationResults.Add(new CustomValidationResult
                    {
                        Field = "",
                        ErrorMessage = "Only one rule can be set with the same target and priority for a specific period."
                    });
                    validateFlag = false;
                }

                return validateFlag;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:ValidateRule", "");
                return false;
            }
        }

        /// <summary>
        /// Builds the live view for one salesman at one store and day. The person's employee_code
        /// is looked up first because the salesman tables are filtered by employee code, not by
        /// person id. One filter covers store and trndate for the store-wide target rows, a second
        /// adds employee for that salesman's targets and actuals. There is no try/catch, so a
        /// failed person lookup or query reaches the caller.
        /// </summary>
        public SalesmanTarget GetSalesmanTarget(string storeCode, DateTime tgtDate, int personID, int company_id)
        {

            PersonManager pm = new PersonManager(this.db);

            string employee = pm.GetPersonByID(personID).employee_code;
            CompanyManager cm = new CompanyManager(this.db);
            var pc = cm.GetCompanyPerson(company_id, personID);

            PagingExtender salesTarExtender = new PagingExtender
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 0,
                sort = new List<SortNode> { },
                quickFilter = new List<FilterNode>() { },
                filter = new List<FilterNode>
                {
                    new FilterNode("","","",""){
                        key = "store",
                        mark = "equals",
                        value = storeCode
                    },
                    new FilterNode("","","",""){
                        key = "trndate",
                        mark = "equals",
                        value = tgtDate.ToString("yyyy-MM-dd")
                    },
                    new FilterNode("","","","")
                    {
                        key = "employee",
                        mark = "equals",
                        value = employee

                    }
                }
            };

            PagingExtender salesTarExtenderStore = new PagingExtender
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 0,
                sort = new List<SortNode> { },
                quickFilter = new List<FilterNode>() { },
                filter = new List<FilterNode>
                {
                    new FilterNode("","","",""){
                        key = "store",
                        mark = "equals",
                        value = storeCode
                    },
                    new FilterNode("","","",""){
                        key = "trndate",
                        mark = "equals",
                        value = tgtDate.ToString("yyyy-MM-dd")
                    }

                }
            };



            dynamic targetsTemp = new ExpandoObject();
            dynamic targetsSalesman = new ExpandoObject();
            dynamic actualsSalesman = new ExpandoObject();

            using (var sql = new SQLExecute(GetConnectionInfo()))
            {
                // All three selects share one connection; store targets use the store-wide filter,
                // the salesman target and actual rows use the filter that includes the employee.
                targetsTemp = sql.Select<DbStoreTarget>(salesTarExtenderStore.GetExtender<DbStoreTarget>(dbType.Postgre), false);
                targetsSalesman = sql.Select<DbSalesmanTarget>(salesTarExtender.GetExtender<DbSalesmanTarget>(dbType.Postgre), false);
                actualsSalesman = sql.Select<DbSalesmanActual>(salesTarExtender.GetExtender<DbSalesmanActual>(dbType.Postgre), false);
            }

            // Only the hour of tgtDate is kept, so 14:45 becomes 14:00:00; SalesmanTarget receives
            // this truncated time.
            TimeSpan tgtTime = new TimeSpan(tgtDate.Hour, 0, 0);

            //employee load
            int empl_category = 0;
            // The category id comes from the salesman's own target row for that day, resolved
            // against person_category; 0 means no row or no matching description, and the hint
            // lookup then runs with category 0.
            empl_category = GetEmployeeCategory(employee, storeCode, tgtDate);

            string salesHint = string.Empty;
            // Picks the highest-priority hint rule for that category, preferring store rules over
            // group rules over general rules; with no rule, or a logged lookup error that returns
            // null, the hint stays empty.
            TargetHintRule rule = GetTargetHintRule(empl_category, storeCode, tgtDate, company_id);
            
            if (rule != null)
            {
                salesHint = rule.hint;
            }

            return new SalesmanTarget(targetsTemp as List<DbStoreTarget>,
                                      targetsSalesman as List<DbSalesmanTarget>,
                                      actualsSalesman as List<DbSalesmanActual>,
                                      tgtTime, salesHint);
        }

        /// <summary>
        /// Builds a SalesmanTarget from lists already in memory instead of querying. Target and
        /// actual rows are filtered to salesmanCode, store rows are passed as given, the full
        /// TimeOfDay including minutes is used and the hint is always empty.
        /// </summary>
        public SalesmanTarget GetSalesmanTargetFromPreviewData(string storeCode, List<DbStoreTarget> storeTarget, List<DbSalesmanTarget> tgtList,
                                                            List<DbSalesmanActual> actList, DateTime tgtDate,
                                                            int personID, int company_id, string salesmanCode)
        {
            var _tgt = tgtList.Where(tgt => tgt.employee == salesmanCode).ToList();
            var _act = actList.Where(act => act.employee == salesmanCode).ToList();
            return new SalesmanTarget(storeTarget, _tgt, _act, tgtDate.TimeOfDay, "");
        }

        /// <summary>
        /// Produces one SalesmanTargetInfo per salesman of the requested category at a store and
        /// day, with team totals copied onto every entry. st is first given the store settings
        /// (looked up by st.store and the logged-in user's company) and recalculated. The rows used
        /// for the figures are read from the database with a store and trndate filter.
        /// </summary>
        public List<SalesmanTargetInfo> GetAllSalesmenTargetFromPreviewData(StoreTarget st, string storeCode, DateTime tgtDate, int company_id, int personID, string category)
        {
            CompanyManager cm = new CompanyManager(this.db);
            PersonManager pm = new PersonManager(this.db);
            CompanyStore cs = cm.GetCompanyStoreByCode(storeCode, company_id);
            System.Collections.Generic.List<PersonDTO> sPersons = cm.GetProfilePersonsByStore(company_id, cs.store_id);

            // Only these four category codes produce entries; a salesman row with any other
            // category is skipped even when it equals the requested category.
            List<string> default_employee_categories = new List<string>
            {
                "HOME",
                "TECH",
                "TELECOMS",
                "GENERIC"
            };

            //Recalculate Target
            CompanyStoresSettings companyStoreSettings = cm.GetCompanyStoresSettingsOrDefault(st.store, CurrentProfile.LoginUser.company);
            st.LoadSettings(companyStoreSettings);
            st.Recalculate();


            PagingExtender salesTarExtender = new PagingExtender
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 0,
                sort = new List<SortNode> { },
                quickFilter = new List<FilterNode>() { },
                filter = new List<FilterNode>
                {
                    new FilterNode("","","",""){
                        key = "store",
                        mark = "equals",
                        value = storeCode
                    },
                    new FilterNode("","","",""){
                        key = "trndate",
                        mark = "equals",
                        value = tgtDate.ToString("yyyy-MM-dd")
                    }

                }
            };

            List<DbSalesmanActual> _actList;
            List<DbStoreTarget> _targList;
            List<DbSalesmanTarget> _targListSalesman;

            using (var sqlQ = new SQLExecute(GetConnectionInfo()))
            {
                _actList = sqlQ.Select<DbSalesmanActual>(salesTarExtender.GetExtender<DbSalesmanActual>(dbType.Postgre), false);
                _targList = sqlQ.Select<DbStoreTarget>(salesTarExtender.GetExtender<DbStoreTarget>(dbType.Postgre), false);
                _targListSalesman = sqlQ.Select<DbSalesmanTarget>(salesTarExtender.GetExtender<DbSalesmanTarget>(dbType.Postgre), false);
            }

            var act_list = _actList;
            var targ_list = _targList;

            // Each distinct pair of employee and category from the salesman target rows is one
            // candidate. Distinct works because anonymous types compare by value. An employee
            // listed under two categories yields two candidates, and only the one matching
            // category passes the check below.
            var empl_categories = from row in _targListSalesman select new { employee_code = row.employee, category = row.category };

            empl_categories = empl_categories.Distinct();

            List<SalesmanTargetInfo> list = new List<SalesmanTargetInfo>();

            foreach (var empl in empl_categories)
             {

                // One person lookup per candidate; employees with no person record are dropped
                // from the result.
                SELMELIN.POCOs.Profile.Person p = pm.GetPersonByEmployeeCode(empl.employee_code);
                 if (default_employee_categories.Contains(empl.category) && empl.category == category && p != null)
                 {
                    // The full lists are passed and GetSalesmanTargetFromPreviewData filters them
                    // by employee. workhours below is the count of that employee's salesman target
                    // rows for the day across all categories.
                    SalesmanTarget sTarget = this.GetSalesmanTargetFromPreviewData(storeCode, targ_list, _targListSalesman, act_list, tgtDate, personID, company_id, empl.employee_code);
                    list.Add(new SalesmanTargetInfo
                     {
                        person_id = p.person_id,
                        username = p.username,
                        first_name = p.first_name,    
                        last_name = p.last_name,
                        employee_code = empl.employee_code,
                        person_category = empl.category,
                        sales_perhour_actual = sTarget.sales_perhour_actual,
                        sales_perhour_target = sTarget.sales_perhour_target,
                        total_margin_actual = sTarget.total_margin_actual,
                        total_margin_target = sTarget.total_margin_target,
                        total_sales_actual = sTarget.total_sales_actual,
                        total_sales_target = sTarget.total_sales_target,
                        workhours = _targListSalesman.Where(tgt => tgt.employee == empl.employee_code).Count()
                    });
                 }
             }

            // Team totals are plain sums over the included entries. The per-hour totals are sums
            // of each person's per-hour figure, not an overall rate: two salesmen with 100 and 150
            // per hour give sales_perhour_target_all 250. An empty list gives zero totals and no
            // entries to copy them onto.
            var total_margin_actual_all = list.Sum(s => s.total_margin_actual);
            var total_margin_target_all = list.Sum(s => s.total_margin_target);
            var total_sales_actual_all = list.Sum(s => s.total_sales_actual);
            var total_sales_target_all = list.Sum(s => s.total_sales_target);
            var sales_perhour_actual_all = list.Sum(s => s.sales_perhour_actual);
            var sales_perhour_target_all = list.Sum(s => s.sales_perhour_target);
            var workhours_all = list.Sum(s => s.workhours);

            foreach (var s in list)
            {
                s.total_margin_actual_all = total_margin_actual_all;
                s.total_margin_target_all = total_margin_target_all;
                s.total_sales_actual_all = total_sales_actual_all;
                s.total_sales_target_all = total_sales_target_all;
                s.sales_perhour_actual_all = sales_perhour_actual_all;
                s.sales_perhour_target_all = sales_perhour_target_all;
                s.workhours_all = workhours_all;
            }

            return list;
        }
   
        /// <summary>
        /// Loads and rebuilds the store target for a day. Store target rows, the header, salesman
        /// targets and actuals are selected with one store and trndate filter over a single
        /// connection, then combined with the store's settings and weekly operating hours and
        /// recalculated. company_id always comes from the current login, so an active profile is
        /// required. First() throws when the day has no header row, and with no try/catch that
        /// reaches the caller.
        /// </summary>
        public StoreTarget GetStoreTarget(string storeCode, DateTime tgtDate, int personID)
        {

            int company_id = CurrentProfile.LoginUser.company;

            CompanyManager cm = new CompanyManager(this.db);
            StoreManager sm = new StoreManager();

            //preload extenders
            PagingExtender salesTarExtender = new PagingExtender
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 0,
                sort = new List<SortNode> { },
                quickFilter = new List<FilterNode>() { },
                filter = new List<FilterNode>
                {
                    new FilterNode("","","",""){
                        key = "store",
                        mark = "equals",
                        value = storeCode
                    },
                    new FilterNode("","","",""){
                        key = "trndate",
                        mark = "equals",
                        value = tgtDate.ToString("yyyy-MM-dd")
                    }

                }
            };

            dynamic targHeader = new ExpandoObject();
            dynamic targetsTemp = new ExpandoObject();
            dynamic targetsSalesman = new ExpandoObject();
            dynamic actualsSalesman = new ExpandoObject();

            //load calls
            using (var sqlQ = new SQLExecute(GetConnectionInfo()))
            {
                targetsTemp = sqlQ.Select<DbStoreTarget>(salesTarExtender.GetExtender<DbStoreTarget>(dbType.Postgre), false);
                targHeader = sqlQ.Select<DbStoreTargetHeader>(salesTarExtender.GetExtender<DbStoreTargetHeader>(dbType.Postgre), false);
                targetsSalesman = sqlQ.Select<DbSalesmanTarget>(salesTarExtender.GetExtender<DbStoreTarget>(dbType.Postgre), false);
                actualsSalesman = sqlQ.Select<DbSalesmanActual>(salesTarExtender.GetExtender<DbStoreTarget>(dbType.Postgre), false);
            }

            // Hour truncation as in GetSalesmanTarget: 09:59 becomes 09:00:00.
            TimeSpan tgtTime = new TimeSpan(tgtDate.Hour, 0, 0);

            CompanyStore cs = cm.GetCompanyStoreByCode(storeCode, company_id);
            // Settings are looked up by the store id resolved from the code, so the store must
            // exist for the logged-in company.
            CompanyStoresSettings companyStoreSettings = cm.GetCompanyStoresSettingsOrDefault(cs.store_id, company_id);

            List<DbStoreOperationHours> storeWeeklyShifts = sm.GetStoreWeeklyOperatingHours(company_id, storeCode);
            StoreTarget storeTarget_ = new StoreTarget(targetsTemp as List<DbStoreTarget>, targetsSalesman as List<DbSalesmanTarget>, actualsSalesman as List<DbSalesmanActual>,
                                           (targHeader as List<DbStoreTargetHeader>).First(), tgtTime, companyStoreSettings, storeWeeklyShifts);

            storeTarget_.Recalculate();

            return storeTarget_;
        }

        /// <summary>
        /// Records one visit by upserting a new LogPersonTargetVisit built from person_id; these
        /// rows are what GetPersonTargetVisitLogs counts. Returns what UpSert returns, or null
        /// after a logged exception.
        /// </summary>
        public LogPersonTargetVisit LogPersonTargetVisit(int person_id)
        {
            try
            {
                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    LogPersonTargetVisit log_person = new LogPersonTargetVisit(person_id);
                    return sql.UpSert<LogPersonTargetVisit>(log_person);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:LogPersonTargetVisit", "");
                return null;
            }
        }

        /// <summary>
        /// Assembles the team list for a store and day: each person linked to the store gets a
        /// visit count and last visit time, an avatar, whether they have shift rows that day, and
        /// their store role. With ShowOnlyMyTeamMembers, people none of whose store roles are
        /// flagged show_in_my_team are skipped. A permission check on the logged-in user then
        /// decides between the full list and only people whose role is related to the caller's own
        /// role.
        /// </summary>
        public List<TeamMemberInfo> GetPersonTargetVisitLogs(DateTime tgtDate, string storeCode, int company_id, bool ShowOnlyMyTeamMembers = false)
        {
            try
            {
                CompanyManager cm = new CompanyManager(this.db);
                List<TeamMemberInfo> list = new List<TeamMemberInfo>();
                List<TeamMemberInfo> finalResultList = new List<TeamMemberInfo>();
                CompanyStore cs = cm.GetCompanyStoreByCode(storeCode, company_id);

                List<SELMELIN.POCOs.Company.CompanyStoreUsers> relatedToUsers = cm.getCompanyStoreUsersByStoreID(cs.store_id, cs.company_id);

                List<PersonDTO> sPersons = cm.GetProfilePersonsByStore(company_id, cs.store_id, true);

                // Person ids are joined with commas for the "in" filter on the visit log below.
                string[] persons = sPersons.Select(x => x.person_id.ToString()).ToArray();

                List<CompanyRole> rolesList = cm.GetCompanyRoles(company_id);
                // Role ids whose show_in_my_team flag is set; used only when ShowOnlyMyTeamMembers
                // is true.
                List<int> roles_shown_in_team = rolesList.Where(r => r.show_in_my_team).Select(r => r.role_id).ToList();

                PagingExtender extenderDate = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode("","","",""){
                            key = "store",
                            mark = "equals",
                            value = storeCode
                        },
                        new FilterNode("","","",""){
                            key = "trndate",
                            mark = "equals",
                            value = tgtDate.ToString("yyyy-MM-dd")
                        }
                    },
                    sort = new List<SortNode> { },
                    quickFilter = new List<FilterNode>() { }
                };

                List<DbSalesmanShift> results = null;
                List<LogPersonTargetVisit> logsList = new List<LogPersonTargetVisit>();

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {

                    // The shift rows must be read before the filter list is replaced below,
                    // because the same extender is reused for the visit log query.
                    results = sql.Select<DbSalesmanShift>(extenderDate.GetExtender<DbStoreTarget>(dbType.Postgre), false);

                    //load data from dates

                    extenderDate.filter = new List<FilterNode>
                    {
                        new FilterNode("","","","")
                        {
                            key = "visit_date",
                            mark = "greaterequal",
                            value = tgtDate.Date.ToString("yyyy-MM-dd")
                        },
                        new FilterNode("","","","")
                        {
                            key = "person_id",
                            mark = "in",
                            value = string.Join(",",persons)
                        }
                    };

                    logsList = sql.Select<LogPersonTargetVisit>(extenderDate.GetExtender<LogPersonTargetVisit>(dbType.Postgre), false);
                }



                PersonImage personImage = null;
                string avatarBase64 = string.Empty;
                // The default avatar is read once through HttpContext, so this method depends on a
                // current web request; it is encoded to base64 once and reused for everyone with
                // no stored image. A missing file throws and the whole call returns null.
                System.Drawing.Image tempImg = System.Drawing.Image.FromFile(System.Web.HttpContext.Current.Server.MapPath("~/Images/empty_avatar_icon.jpg"));
                if (tempImg != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {

                        tempImg.Save(ms, tempImg.RawFormat);

                        avatarBase64 = Convert.ToBase64String(ms.ToArray());
                    }
                }

                List<CompanyStoreUsers> csUsers = null;

                // Employee codes with shift rows that day, kept in a HashSet for constant-time
                // lookups inside the loop.
                var salesmen_shift = new HashSet<string>(results.Select(t => t.employee));

                int totalLogs = 0;
                DateTime dIn;
                foreach (var p in sPersons)
                {

                    // Every person listed for the store needs at least one store-user row: role_id
                    // is read from the first one, and without it FirstOrDefault gives null and the
                    // whole call ends in the catch.
                    csUsers = relatedToUsers.Where(x => x.user_id == p.person_id).ToList();

                    if (ShowOnlyMyTeamMembers)
                    {
                        if (!csUsers.Any(s => roles_shown_in_team.Contains(s.role_id)))
                        {
                            continue;
                        }
                    }

                    //get logs
                    totalLogs = logsList.Where(l => l.person_id == p.person_id).Count();
                    // The last visit is the latest visit_date of that person's logs; with no logs
                    // it stays DateTime.MinValue, which callers can read as never visited.
                    if (totalLogs > 0)
                    {
                        dIn = logsList.Where(l => l.person_id == p.person_id)
                                        .Max(d => d.visit_date);
                    }
                    else
                    {
                        dIn = new DateTime();
                    }


                    // Image lookup by username per person; its thumbnail is used when present,
                    // otherwise the shared default avatar.
                    personImage = ProfileRepo.PersonImage(p.username);
                    list.Add(new TeamMemberInfo
                    {
                        person_id = p.person_id,
                        person_name = p.first_name,
                        person_surname = p.last_name,
                        person_description = (String.Format("{0} {1}", p.last_name, p.first_name)),
                        employee_code = p.employee_code,
                        times_visited_target = totalLogs,
                        last_visit = dIn,
                        image_thumbnail_b64 = (personImage != null) ? Convert.ToBase64String(personImage.image_thumbnail) : avatarBase64,
                        has_shift = salesmen_shift.Contains(p.employee_code),
                        role_id = csUsers.FirstOrDefault().role_id
                    });
                }
                AuthorizationManager am = new AuthorizationManager(db);

                // The permission is checked for the logged-in user, not for the people in the
                // list. With it, only entries whose role id belongs to a role whose code appears
                // in the caller's relatedRoles are kept. Example: relatedRoles holds code "X", the
                // role with code X has id 5, so only entries with role_id 5 remain. A caller with
                // no store row or no matching role gets an empty list; without the permission
                // everyone in the list is returned.
                if (am.UserHasPermission(ModulePermission.SelmelinStore_ViewRelatedRolesPersonalScorecards, PermissionType.Enabled, CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company, -1, copyToSession: true, ignorePermissionToysInstallation: false))
                {

                    CompanyStoreUsers csuRow = relatedToUsers.FirstOrDefault(u => u.user_id == Convert.ToInt32(CurrentProfile.LoginUser.person_id));

                    CompanyRole currentUserRole = csuRow == null ? null : rolesList.FirstOrDefault(r => r.role_id == csuRow.role_id);

                    List<int> relatedRoleIDs = currentUserRole == null ? new List<int>() : rolesList.Where(r => currentUserRole.relatedRoles.Contains(r.code)).Select(r => r.role_id).ToList<int>();

                    finalResultList.AddRange(list.Where(r => relatedRoleIDs.Contains(r.role_id)).ToList());
                }
                else
                {
                    finalResultList.AddRange(list);
                }


                return finalResultList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:GetPersonTargetVisitLogs", tgtDate.ToString());
                return null;
            }
        }

        /// <summary>
        /// Sends st's seven category sales targets to the database function
        /// company_store_target_submit, together with a unique temp-table name, the date as
        /// yyyyMMdd, the store code, the acting person, the company and the reset flag. Decimals
        /// are written with ToString and commas replaced by dots, so a culture with a decimal comma
        /// still produces a valid SQL literal, for example 1234,50 becomes 1234.50. Exceptions are
        /// rethrown to the caller.
        /// </summary>
        public void PropagateTargetsToSalesmen(StoreTarget st, String storeCode, DateTime tgtDate, int personID, int companyID, bool is_reset = false)
        {
            try
            {
                // The name combines person, store and the current tick count so repeated or
                // concurrent submits get distinct names; person 12 at store S1 gives
                // temptrg_12_S1_ followed by the ticks.
                string temptable = "temptrg_" + personID + "_" + storeCode + "_" + DateTime.Now.Ticks;

                List<DbSalesmanTarget> salesmenTargetList_ = new List<DbSalesmanTarget>();
                using (var sql = new SQLExecute(GetConnectionInfo()))
                {

                    string sql_script = string.Format(@"SELECT
                                   table_id, store, category, trndate, employee, budget_value, budget_value_wif,
                                   budget_value_weight, budget_margin, budget_margin_wif, busget_margin_weight,
                                   balance_id, create_date, create_user, last_update, last_user,
                                   actual_value, actual_margin, create_time, last_time, company_id,
                                   trntime
                                FROM company_store_target_submit({0},{1},{2},{3},{4},{5},{6},'{7}','{8}','{9}', {10}, {11}, {12});"
                   , st.mda_sales_target.ToString().Replace(",", "."), st.ac_sales_target.ToString().Replace(",", ".")
                   , st.sda_sales_target.ToString().Replace(",", "."), st.bg_sales_target.ToString().Replace(",", ".")
                   , st.com_sales_target.ToString().Replace(",", "."), st.tel_sales_target.ToString().Replace(",", ".")
                   , st.rest_sales_target.ToString().Replace(",", "."), temptable.Replace("'", "''"), tgtDate.Year.ToString("D4") + tgtDate.Month.ToString("D2") + tgtDate.Day.ToString("D2")
                   , storeCode.Replace("'", "''"), personID, companyID, is_reset ? "true" : "false");
                    // Only the call itself is needed here; the rows it returns are discarded.
                    sql.Query<DbSalesmanTarget>(sql_script);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Computes salesman wif values in memory: each salesman category's store total is divided
        /// evenly by the number of salesman rows in that category. Nothing is written to the
        /// database, and the adjusted rows are returned. Exceptions are rethrown.
        /// </summary>
        private List<DbSalesmanTarget> SetSalesmanTargets(StoreTarget st, String storeCode, DateTime tgtDate)
        {
            try
            {
                List<DbSalesmanTarget> final_list = new List<DbSalesmanTarget>();

                //preload extenders
                PagingExtender salesTarExtenderSalesman = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 0,
                    sort = new List<SortNode> { },
                    quickFilter = new List<FilterNode>() { },
                    filter = new List<FilterNode>
                    {
                            new FilterNode("","","",""){
                                key = "store",
                                mark = "equals",
                                value = storeCode
                            },
                            new FilterNode("","","",""){
                                key = "trndate",
                                mark = "equals",
                                value = tgtDate.ToString("yyyy-MM-dd")
                            }
                    }
                };

                dynamic targetsSalesman = new ExpandoObject();
                using (var sqlQ = new SQLExecute(GetConnectionInfo()))
                {
                    targetsSalesman = sqlQ.Select<DbSalesmanTarget>(salesTarExtenderSalesman.GetExtender<DbStoreTarget>(dbType.Postgre), false);
                }

                List<DbSalesmanTarget> salesmenTargetList = targetsSalesman as List<DbSalesmanTarget>;

                //get number of salesmen per category (constant)
                int cntH = salesmenTargetList.Where(sh => sh.category == "HOME").Count();
                int cntT = salesmenTargetList.Where(sh => sh.category == "TECH").Count();
                int cntTel = salesmenTargetList.Where(sh => sh.category == "TELECOMS").Count();
                int cntR = salesmenTargetList.Where(sh => sh.category == "GENERIC").Count();

                decimal wifH = (cntH == 0) ? 0 : (st.hometotal_sales_target) / cntH;
                decimal wifT = (cntT == 0) ? 0 : (st.techtotal_sales_target) / cntT;
                decimal wifTel = (cntTel == 0) ? 0 : (st.teltotal_sales_target) / cntTel;
                decimal wifR = (cntR == 0) ? 0 : (st.resttotal_sales_target) / cntR;

                // Margin shares add up the store-category margins that belong to each salesman
                // category: mda, ac and sda for HOME, bg and com for TECH, tel for TELECOMS, rest
                // for GENERIC.
                decimal wifMarginH = (cntH == 0) ? 0 : (st.mda_margin + st.ac_margin + st.sda_margin) / cntH;
                decimal wifMarginT = (cntT == 0) ? 0 : (st.bg_margin + st.com_margin) / cntT;
                decimal wifMarginTel = (cntTel == 0) ? 0 : st.tel_margin / cntTel;
                decimal wifMarginR = (cntR == 0) ? 0 : st.rest_margin / cntR;

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    foreach (var row in salesmenTargetList)
                    {
                        // Rows whose category is none of the four keep their values but are still
                        // added to the result.
                        switch (row.category)
                        {
                            case "HOME":
                                row.budget_value_wif = wifH;
                                row.budget_margin_wif = wifMarginH;
                                break;
                            case "TECH":
                                row.budget_value_wif = wifT;
                                row.budget_margin_wif = wifMarginT;
                                break;
                            case "TELECOMS":
                                row.budget_value_wif = wifTel;
                                row.budget_margin_wif = wifMarginTel;
                                break;
                            case "GENERIC":
                                row.budget_value_wif = wifR;
                                row.budget_margin_wif = wifMarginR;
                                break;
                        }

                        final_list.Add(row);
                    }
                }

                return final_list;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same argument encoding as PropagateTargetsToSalesmen, but calls
        /// company_store_target_preview without person, company and reset flag, and returns its
        /// rows: the per-salesman targets that st's current category targets would give. Any
        /// exception returns null without logging; GetSalesmenTargetInfo then fails on that null
        /// and logs in its own catch.
        /// </summary>
        private List<DbSalesmanTarget> GetSalesmanTargetsPreview(StoreTarget st, int personID, String storeCode, DateTime tgtDate)
        {
            try
            {

                string temptable = "temptrg_" + personID + "_" + storeCode + "_" + DateTime.Now.Ticks;

                List<DbSalesmanTarget> returnTargets = new List<DbSalesmanTarget>();
                using (var sql = new SQLExecute(GetConnectionInfo()))
                {

                    string sql_script = string.Format(@"SELECT
                                   table_id, store, category, trndate, employee, budget_value, budget_value_wif,
                                   budget_value_weight, budget_margin, budget_margin_wif, busget_margin_weight,
                                   balance_id, create_date, create_user, last_update, last_user,
                                   actual_value, actual_margin, create_time, last_time, company_id,
                                   trntime
                                FROM company_store_target_preview({0},{1},{2},{3},{4},{5},{6},'{7}','{8}','{9}');"
                       , st.mda_sales_target.ToString().Replace(",", ".")
                       , st.ac_sales_target.ToString().Replace(",", ".")
                       , st.sda_sales_target.ToString().Replace(",", ".")
                       , st.bg_sales_target.ToString().Replace(",", ".")
                       , st.com_sales_target.ToString().Replace(",", ".")
                       , st.tel_sales_target.ToString().Replace(",", ".")
                       , st.rest_sales_target.ToString().Replace(",", ".")
                       , temptable.Replace("'", "''"), tgtDate.Year.ToString("D4") + tgtDate.Month.ToString("D2") + tgtDate.Day.ToString("D2")
                       , storeCode.Replace("'", "''"));
                    returnTargets = sql.Query<DbSalesmanTarget>(sql_script);
                }

                return returnTargets;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the store settings into st, then submits only while tgtDate's time of day is
        /// before submitTimeLimit. Example: a limit of 11:00 accepts 10:30 but not 11:00 exactly,
        /// and a rejected call returns st with settings loaded but not recalculated. On submit, st
        /// is recalculated, pushed to salesmen by the database function, and replaced by a fresh
        /// GetStoreTarget read so the caller sees what the database now holds. Exceptions are
        /// rethrown.
        /// </summary>
        public StoreTarget SubmitTarget(StoreTarget st, int personID, int companyID, DateTime tgtDate)
        {
            try
            {

                CompanyManager cm = new CompanyManager(this.db);
                CompanyStoresSettings companyStoreSettings = cm.GetCompanyStoresSettingsOrDefault(st.store, CurrentProfile.LoginUser.company);
                st.LoadSettings(companyStoreSettings);

                if (companyStoreSettings.submitTimeLimit > tgtDate.TimeOfDay)
                {
                    st.Recalculate();
                    //write salesman targets by salesman
                    PropagateTargetsToSalesmen(st, st.store, tgtDate, personID, companyID, is_reset: false);

                    //reload final target from db
                    st = GetStoreTarget(st.store, tgtDate, personID);
                }

                return st;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Restores every category target of st to its init value and recalculates. It then
        /// rewrites the stored store-target rows, resets the header, pushes the reset through the
        /// submit function with is_reset true, and reloads. The reload has to come last so the
        /// returned target reflects all these writes. Exceptions are rethrown.
        /// </summary>
        public StoreTarget ResetTarget(StoreTarget st, int personID, int companyID, DateTime tgtDate)
        {
            //reset targets to current visits
            try
            {
                st.ac_sales_target = st.ac_sales_target_init;
                st.bg_sales_target = st.bg_sales_target_init;
                st.com_sales_target = st.com_sales_target_init;
                st.mda_sales_target = st.mda_sales_target_init;
                st.rest_sales_target = st.rest_sales_target_init;
                st.sda_sales_target = st.sda_sales_target_init;
                st.tel_sales_target = st.tel_sales_target_init;

                CompanyManager cm = new CompanyManager(this.db);
                CompanyStoresSettings companyStoreSettings = cm.GetCompanyStoresSettingsOrDefault(st.store, CurrentProfile.LoginUser.company);
                st.LoadSettings(companyStoreSettings);

                st.Recalculate();

                // This filter uses st.store and st.trndate rather than the tgtDate argument.
                PagingExtender salesTarExtenderSalesmen = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 0,
                    sort = new List<SortNode> { },
                    quickFilter = new List<FilterNode>() { },
                    filter = new List<FilterNode>
                    {
                        new FilterNode("","","",""){
                            key = "store",
                            mark = "equals",
                            value = st.store
                        },
                        new FilterNode("","","",""){
                            key = "trndate",
                            mark = "equals",
                            value = st.trndate.ToString("yyyy-MM-dd")
                        }
                    }
                };



                dynamic targetsTemp = new ExpandoObject();
                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    targetsTemp = sql.Select<DbStoreTarget>(salesTarExtenderSalesmen.GetExtender<DbStoreTarget>(dbType.Postgre), false);
                    List<DbStoreTarget> storeTargetTemp = targetsTemp as List<DbStoreTarget>;
                    foreach (var target in storeTargetTemp)
                    {
                        // Spaces are removed from the category and its first two characters choose
                        // which init pair becomes the row's wif value and margin. Codes 08, 09 and
                        // 10 each get a third of the rest totals, so together they add back up to
                        // it; rest_sales_target_init 900 gives 300 each. Rows with other codes are
                        // upserted unchanged. A category shorter than two characters makes
                        // Substring throw and aborts the reset part-way, with earlier rows already
                        // written.
                        switch (target.category.Replace(" ", "").Substring(0, 2))
                        {
                            case "01": //MDA
                                target.budget_value_wif = st.mda_sales_target_init;
                                target.budget_margin_wif = st.mda_margin_init;
                                break;
                            case "02": //BG
                                target.budget_value_wif = st.bg_sales_target_init;
                                target.budget_margin_wif = st.bg_margin_init;
                                break;
                            case "03": //SDA
                                target.budget_value_wif = st.sda_sales_target_init;
                                target.budget_margin_wif = st.sda_margin_init;
                                break;
                            case "04": //AC
                                target.budget_value_wif = st.ac_sales_target_init;
                                target.budget_margin_wif = st.ac_margin_init;
                                break;
                            case "06": //COM
                                target.budget_value_wif = st.com_sales_target_init;
                                target.budget_margin_wif = st.com_margin_init;
                                break;
                            case "07": //TEL
                                target.budget_value_wif = st.tel_sales_target_init;
                                target.budget_margin_wif = st.tel_margin_init;
                                break;
                            case "08":
                                target.budget_value_wif = st.rest_sales_target_init / 3.00m;
                                target.budget_margin_wif = st.rest_margin_init / 3.00m;
                                break;
                            case "09":
                                target.budget_value_wif = st.rest_sales_target_init / 3.00m;
                                target.budget_margin_wif = st.rest_margin_init / 3.00m;
                                break;
                            case "10":
                                target.budget_value_wif = st.rest_sales_target_init / 3.00m;
                                target.budget_margin_wif = st.rest_margin_init / 3.00m;
                                break;

                        }
                        // Each row is upserted on the same connection with the acting person and
                        // company.
                        sql.UpSert<DbStoreTarget>(personID, companyID, target);
                    }
                }

                //reset store targets
                ResetTargetHeader(st, personID, companyID, tgtDate);

                //write salesman targets by salesman
                PropagateTargetsToSalesmen(st, st.store, tgtDate, personID, companyID, is_reset: true);

                //reload final target from db
                st = GetStoreTarget(st.store, tgtDate, personID);


                return st;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sets every salesman row's wif budget and margin to its actual value and margin for the
        /// store and day, then upserts each row on the connection it was read with. Exceptions are
        /// rethrown.
        /// </summary>
        public void ResetSalesmenTargets(StoreTarget st, String storeCode, DateTime tgtDate, int personID, int companyID)
        {
            try
            {
                List<DbSalesmanTarget> salesmenTargetList_ = new List<DbSalesmanTarget>();

                //preload extenders
                PagingExtender salesTarExtenderSalesman = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 0,
                    sort = new List<SortNode> { },
                    quickFilter = new List<FilterNode>() { },
                    filter = new List<FilterNode>
                    {
                        new FilterNode("","","",""){
                            key = "store",
                            mark = "equals",
                            value = storeCode
                        },
                        new FilterNode("","","",""){
                            key = "trndate",
                            mark = "equals",
                            value = tgtDate.ToString("yyyy-MM-dd")
                        }
                    }
                };

                dynamic targetsSalesman = new ExpandoObject();
                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    targetsSalesman = sql.Select<DbSalesmanTarget>(salesTarExtenderSalesman.GetExtender<DbStoreTarget>(dbType.Postgre), false);
                    List<DbSalesmanTarget> salesmanTargetList = targetsSalesman as List<DbSalesmanTarget>;
                    foreach (var row in salesmanTargetList)
                    {
                        row.budget_value_wif = row.actual_value;
                        row.budget_margin_wif = row.actual_margin;

                        sql.UpSert<DbSalesmanTarget>(personID, companyID, row);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Copies budget_value and budget_margin into their wif columns on every header row for
        /// st's store and day, and stamps the acting person and the current time as the target
        /// setter. Part of the ResetTarget sequence; exceptions are rethrown.
        /// </summary>
        public void ResetTargetHeader(StoreTarget st, int personID, int companyID, DateTime tgtDate)
        {
            try
            {
                PagingExtender salesTarExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 0,
                    sort = new List<SortNode> { },
                    quickFilter = new List<FilterNode>() { },
                    filter = new List<FilterNode>
                    {
                        new FilterNode("","","",""){
                            key = "store",
                            mark = "equals",
                            value = st.store
                        },
                        new FilterNode("","","",""){
                            key = "trndate",
                            mark = "equals",
                            value = st.trndate.ToString("yyyy-MM-dd")
                        }

                    }
                };

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    dynamic target = new ExpandoObject();
                    target = sql.Select<DbStoreTargetHeader>(salesTarExtender.GetExtender<DbStoreTargetHeader>(dbType.Postgre), false);
                    List<DbStoreTargetHeader> targetHeader = target as List<DbStoreTargetHeader>;

                    foreach (var row in targetHeader)
                    {
                        row.budget_value_wif = row.budget_value;
                        row.budget_margin_wif = row.budget_margin;
                        row.target_set_person_date = DateTime.Now;
                        row.target_set_person = personID;

                        sql.UpSert<DbStoreTargetHeader>(personID, companyID, row);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Maps the category text on the salesman's target row for the day to a person_category id
        /// through a left join. COALESCE turns an unmatched description into 0 and FirstOrDefault
        /// turns no row into 0 as well. Apostrophes are doubled so they stay inside the literal,
        /// and a null code is formatted as an empty string. LIMIT 1 takes whichever row the
        /// database returns first when the employee has several that day.
        /// </summary>
        public int GetEmployeeCategory(string employee_code, string store_code, DateTime date)
        {
            string where_condition = string.Format(" csst.employee = '{0}' and csst.trndate = '{1}' ",
                                                    employee_code == null ? null : employee_code.Replace("'", "''"), date.ToString("yyyy-MM-dd"));

            string sql_script = string.Format(@"select COALESCE(pc.person_category_id, 0) from company_store_salesman_target csst
                                                    LEFT OUTER JOIN person_category pc ON csst.category = pc.description
                                                    WHERE {0}
                                                    LIMIT 1", where_condition);

            int data = 0;
            using (var sql = new SQLExecute(GetConnectionInfo()))
            {
                data = sql.Query<int>(sql_script).FirstOrDefault();
            }


            return data;
        }
    
        /// <summary>
        /// Three-tier fallback: rules naming the store, then rules naming one of the store's
        /// groups, then rules with neither. Only the first non-empty tier is used, and its highest
        /// priority wins. Example: the store tier is empty and the group tier holds priorities 1
        /// and 3, so the priority 3 rule is returned even if a general rule has priority 5.
        /// OrderByDescending is stable, so ties keep the database order. A null from a tier helper
        /// makes Count throw, and the method logs and returns null.
        /// </summary>
        public TargetHintRule GetTargetHintRule(int employee_category, string store_code, DateTime date, int companyID)
        {
            try
            {
                List<TargetHintRule> rules = new List<TargetHintRule>();

                //STEP 1: Try to load rules with fixed and explicit store
                List<TargetHintRule> _rules_store = this.GetTargetHintRules_Store(employee_category, store_code, date);

                if (_rules_store.Count() > 0)
                {
                    rules = _rules_store;
                }
                else
                {
                    //STEP 2: If not found: Try to load rules with specific group of the store
                    List<TargetHintRule> _rules_group = this.GetTargetHintRules_Group(employee_category, store_code, date, companyID);

                    if (_rules_group.Count() > 0)
                    {
                        rules = _rules_group;
                    }
                    else
                    {

                        //STEP 3: If not found: Try to load general rules
                        List<TargetHintRule> _rules_general = this.GetTargetHintRules_General(employee_category, date);
                        if (_rules_general.Count() > 0)
                        {
                            rules = _rules_general;
                        }
                    }
                }

                return rules.OrderByDescending(r => r.priority).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:GetTargetHintRule", "");
                return null;
            }
        }

        /// <summary>
        /// All rules for the category active on the date, with both bounds inclusive, kept only
        /// when both groups and stores are blank. Splitting fills the list properties on the
        /// returned rules; a rule with a null groups or stores column makes Split throw and the
        /// helper returns null.
        /// </summary>
        private List<TargetHintRule> GetTargetHintRules_General(int employee_category, DateTime date)
        {
            try
            {

                StringBuilder sbWhere = new StringBuilder(string.Format(" employee_category = {0} and date_from <= '{1}' and date_to >= '{1}'",
                                                                         employee_category, date.ToString("yyyy-MM-dd")));

                string sql_script = string.Format(@"SELECT rule_id, date_from, date_to, employee_category, groups, stores, hint, priority,
                                                          company_id, create_date, create_user, last_update, last_user
                                                   FROM company_store_target_hint_rule
                                                   where {0}", sbWhere.ToString());

                dynamic data = new ExpandoObject();

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    data = sql.Query<TargetHintRule>(sql_script);
                }

                var _tr = data as List<TargetHintRule>;
                if (_tr != null && _tr.Count() > 0)
                {

                    foreach (var item in _tr)
                    {
                        item.groups_list = item.groups.Split(',').ToList();
                        item.stores_list = item.stores.Split(',').ToList();
                    }
                    // General rules are the ones tied to no group and no store.
                    _tr = _tr.Where(r => String.IsNullOrWhiteSpace(r.groups) && String.IsNullOrWhiteSpace(r.stores)).ToList();
                }

                return _tr;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:GetTargetHintRules_General", "");
                return null;
            }
        }

        /// <summary>
        /// Keeps rules active on the date whose comma-separated stores contain store_code exactly.
        /// Matching is case-sensitive and spaces around commas are not trimmed, so a stores value
        /// of "S1, S2" does not match "S2".
        /// </summary>
        private List<TargetHintRule> GetTargetHintRules_Store(int employee_category, string store_code, DateTime date)
        {
            try
            {

                StringBuilder sbWhere = new StringBuilder(string.Format(" employee_category = {0} and date_from <= '{1}' and date_to >= '{1}'",
                                                                         employee_category, date.ToString("yyyy-MM-dd")));

                string sql_script = string.Format(@"SELECT rule_id, date_from, date_to, employee_category, groups, stores, hint, priority,
                                                          company_id, create_date, create_user, last_update, last_user
                                                   FROM company_store_target_hint_rule
                                                   where {0}", sbWhere.ToString());

                dynamic data = new ExpandoObject();

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    data = sql.Query<TargetHintRule>(sql_script);
                }

                var _tr = data as List<TargetHintRule>;
                if (_tr != null && _tr.Count() > 0)
                {

                    foreach (var item in _tr)
                    {
                        item.groups_list = item.groups.Split(',').ToList();
                        item.stores_list = item.stores.Split(',').ToList();
                    }
                    _tr = _tr.Where(r => r.stores_list.Any(x => x == store_code)).ToList();
                }

                return _tr;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:GetTargetHintRules", "");
                return null;
            }
        }

        /// <summary>
        /// Keeps rules active on the date that name any group the store belongs to. Group ids come
        /// from the store's memberships and each id is resolved to its group_code with one lookup
        /// per group. A store in no group yields an empty list, so the fallback moves on to general
        /// rules.
        /// </summary>
        private List<TargetHintRule> GetTargetHintRules_Group(int employee_category, string store_code, DateTime date, int companyID)
        {
            try
            {

                StringBuilder sbWhere = new StringBuilder(string.Format(" employee_category = {0} and date_from <= '{1}' and date_to >= '{1}'",
                                                                         employee_category, date.ToString("yyyy-MM-dd")));


                string sql_script = string.Format(@"SELECT rule_id, date_from, date_to, employee_category, groups, stores, hint, priority,
                                                          company_id, create_date, create_user, last_update, last_user
                                                   FROM company_store_target_hint_rule
                                                   where {0}", sbWhere.ToString());

                dynamic data = new ExpandoObject();

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    data = sql.Query<TargetHintRule>(sql_script);
                }

                var rules = data as List<TargetHintRule>;
                if (rules != null && rules.Count() > 0)
                {

                    foreach (var item in rules)
                    {
                        item.groups_list = item.groups.Split(',').ToList();
                        item.stores_list = item.stores.Split(',').ToList();
                    }

                    CompanyManager compManager = new CompanyManager(db);
                    var store = compManager.GetCompanyStoreByCode(store_code, companyID);
                    List<int> store_groups_id_list = compManager.getGroupStoresByStoreID(store.store_id).Select(gs => gs.store_group_id).ToList();
                    List<string> groups = store_groups_id_list
                                            .Select(gs => new { id = gs, grp = compManager.getCompanyStoreGroupByID(gs)})
                                            .Select(a => a.grp.group_code).ToList();

                    if (groups.Count() > 0)
                    {

                        // Matching compares group codes as exact strings against each rule's split
                        // groups list.
                        rules = rules.Where(r => r.groups_list.Any(x => groups.Any(y => y.ToString() == x))).ToList();

                    }
                    else
                    {
                        rules = new List<TargetHintRule>();
                    }
                }

                return rules;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:GetTargetHintRules_Group", "");
                return null;
            }
        }

        /// <summary>
        /// Previews the per-salesman figures for one category that st's current targets would give.
        /// st is recalculated with the store settings, passed to company_store_target_preview, and
        /// the preview rows are grouped per employee with the wif values summed. Actual sales and
        /// the hour count come from the stored tables for that employee, store and day. Any
        /// failure, including a null preview, is logged and returns null.
        /// </summary>
        public List<SalesmanTargetInfo> GetSalesmenTargetInfo(StoreTarget st, string storeCode, DateTime tgtDate, int company_id, int personID, string category)
        {
            try
            {
                CompanyManager cm = new CompanyManager(this.db);
                PersonManager pm = new PersonManager(this.db);
                CompanyStore cs = cm.GetCompanyStoreByCode(storeCode, company_id);
                System.Collections.Generic.List<PersonDTO> sPersons = cm.GetProfilePersonsByStore(company_id, cs.store_id);

                List<string> default_employee_categories = new List<string>
                {
                    "HOME",
                    "TECH",
                    "TELECOMS",
                    "GENERIC"
                };

                //Recalculate Target
                CompanyManager cm_ = new CompanyManager(db);
                CompanyStoresSettings companyStoreSettings = cm_.GetCompanyStoresSettingsOrDefault(st.store, CurrentProfile.LoginUser.company);
                st.LoadSettings(companyStoreSettings);
                st.Recalculate();

                List<SalesmanTargetInfo> list = new List<SalesmanTargetInfo>();

                // Each employee's category is taken from their first preview row; budget and
                // margin are summed over all their preview rows.
                foreach (var empl in this.GetSalesmanTargetsPreview(st, personID, storeCode, tgtDate).GroupBy(s => s.employee)
                                                                                                    .Select(s => new DbSalesmanTarget
                                                                                                    {
                                                                                                        employee = s.Key,
                                                                                                        category = s.FirstOrDefault().category,
                                                                                                        budget_value_wif = s.Sum(t => t.budget_value_wif),
                                                                                                        budget_margin_wif = s.Sum(t => t.budget_margin_wif)
                                                                                                    })
                                                                                                    .DistinctBy(t => t.employee))
                {
                    SELMELIN.POCOs.Profile.Person p = pm.GetPersonByEmployeeCode(empl.employee);

                    if (default_employee_categories.Contains(empl.category) && empl.category == category && p != null)
                    {
                        //get data for every person
                        List<DbSalesmanActual> lastDaySalesActual = GetSalesmanActualSales(p.employee_code, storeCode, tgtDate);
                        List<DbSalesmanTarget> lastDaySalesTarget = GetSalesmanTargetSales(p.employee_code, storeCode, tgtDate);

                        // actCount is the number of stored target rows for this employee and day.
                        // actCountHrs counts only those whose trntime is before tgtDate's time of
                        // day, so the actual rate is sales so far divided by elapsed target rows.
                        // Example: rows on the hour from 09:00 to 16:00 and a tgtDate of 13:30
                        // give 8 and 5; actual 1000 gives 200 per hour, and a target of 1600 over
                        // 8 gives 200.
                        int actCount = lastDaySalesTarget.Count();
                        int actCountHrs = lastDaySalesTarget.Where(w => w.trntime < tgtDate.TimeOfDay).Count();

                        list.Add(new SalesmanTargetInfo
                        {
                            person_id = p.person_id,
                            username = p.username,
                            first_name = p.first_name,
                            last_name = p.last_name,
                            employee_code = p.employee_code,
                            person_category = empl.category,
                            total_sales_actual = Math.Round(lastDaySalesActual.Sum(s => s.actual_value)),
                            total_sales_target = Math.Round(empl.budget_value_wif),
                            sales_perhour_actual = (actCountHrs) == 0 ? 0 : Math.Round(lastDaySalesActual.Sum(s => s.actual_value) / actCountHrs),
                            sales_perhour_target = (actCount) == 0 ? 0 : Math.Round(empl.budget_value_wif / actCount),
                            total_margin_actual = Math.Round(lastDaySalesActual.Sum(s => s.actual_margin)),
                            total_margin_target = Math.Round(empl.budget_margin_wif),
                            salesman_category = category,
                            workhours = actCount
                        });
                    }
                }

                // Team totals as in GetAllSalesmenTargetFromPreviewData: plain sums, with the
                // per-hour totals being sums of individual rates.
                var total_margin_actual_all = list.Sum(s => s.total_margin_actual);
                var total_margin_target_all = list.Sum(s => s.total_margin_target);
                var total_sales_actual_all = list.Sum(s => s.total_sales_actual);
                var total_sales_target_all = list.Sum(s => s.total_sales_target);
                var sales_perhour_actual_all = list.Sum(s => s.sales_perhour_actual);
                var sales_perhour_target_all = list.Sum(s => s.sales_perhour_target);
                var workhours_all = list.Sum(s => s.workhours);

                foreach (var s in list)
                {
                    s.total_margin_actual_all = total_margin_actual_all;
                    s.total_margin_target_all = total_margin_target_all;
                    s.total_sales_actual_all = total_sales_actual_all;
                    s.total_sales_target_all = total_sales_target_all;
                    s.sales_perhour_actual_all = sales_perhour_actual_all;
                    s.sales_perhour_target_all = sales_perhour_target_all;
                    s.workhours_all = workhours_all;
                }

                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:GetSalesmenTargetInfo", tgtDate.ToString());
                return null;
            }
        }

        /// <summary>
        /// Actual rows for one employee at one store and day; a logged failure returns null, which
        /// makes the caller's Sum throw and its own catch take over.
        /// </summary>
        private List<DbSalesmanActual> GetSalesmanActualSales(string employee, string storeCode, DateTime tgtDate)
        {
            try
            {

                PagingExtender salesActExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 0,
                    sort = new List<SortNode> { },
                    quickFilter = new List<FilterNode>() { },
                    filter = new List<FilterNode>
                    {
                        new FilterNode("","","",""){
                            key = "employee",
                            mark = "equals",
                            value = employee
                        },
                        new FilterNode("","","",""){
                            key = "store",
                            mark = "equals",
                            value = storeCode
                        },
                        new FilterNode("","","",""){
                            key = "trndate",
                            mark = "equals",
                            value = tgtDate.ToString("yyyy-MM-dd")
                        }
                    }
                };

                dynamic actualsSalesman = new ExpandoObject();
                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    actualsSalesman = sql.Select<DbSalesmanActual>(salesActExtender.GetExtender<DbSalesmanActual>(dbType.Postgre), false);
                }

                return actualsSalesman as List<DbSalesmanActual>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:GetSalesmanActualSales", employee.ToString());
                return null;
            }
        }

        /// <summary>
        /// Stored target rows for one employee at one store and day; their count serves as the
        /// employee's work hours in GetSalesmenTargetInfo, and null after a logged failure.
        /// </summary>
        private List<DbSalesmanTarget> GetSalesmanTargetSales(string employee, string storeCode, DateTime tgtDate)
        {
            try
            {

                //follows the same logic from above, among the changes here employee is known beforehand
                PagingExtender salesTarExtender_s = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 0,
                    sort = new List<SortNode> { },
                    quickFilter = new List<FilterNode>() { },
                    filter = new List<FilterNode>
                    {
                        new FilterNode("","","",""){
                            key = "employee",
                            mark = "equals",
                            value = employee
                        },
                        new FilterNode("","","",""){
                            key = "store",
                            mark = "equals",
                            value = storeCode
                        },
                        new FilterNode("","","",""){
                            key = "trndate",
                            mark = "equals",
                            value = tgtDate.ToString("yyyy-MM-dd")
                        }
                    }
                };

                dynamic targCurrSalesman = new ExpandoObject();

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    targCurrSalesman = sql.Select<DbSalesmanTarget>(salesTarExtender_s.GetExtender<DbSalesmanTarget>(dbType.Postgre), false);
                }

                return targCurrSalesman as List<DbSalesmanTarget>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:GetSalesmanTargetSales", employee.ToString());
                return null;
            }
        }

        /// <summary>
        /// Reads two figures from a SQL Server stored procedure using the MSSqlServices connection
        /// string. A blank connection string returns null directly, while a missing entry throws on
        /// ToString and ends in the catch. The salesman parameter is only sent when empCode is not
        /// blank. Each row read replaces tlci, so the last row wins and no rows gives null. Column
        /// 0 must read as int and column 1 as decimal, or the reader throws and null is returned.
        /// </summary>
        public TargetsLeadCalendarInfo GetTargetsLeadCalendarInfo(string storeCode, string empCode = "")
        {
            try
            {
                var cs = ConfigurationManager.ConnectionStrings["MSSqlServices"].ToString();
                if (string.IsNullOrWhiteSpace(cs))
                {
                    return null;
                }

                TargetsLeadCalendarInfo tlci = null;

                using (SqlConnection con = new SqlConnection(cs))
                {
                    con.Open();
                    using (SqlCommand command = new SqlCommand("[getAppointmentsSELMELIN]", con))
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.Add("@Store_Code", SqlDbType.NVarChar).Value = storeCode;

                        if (!string.IsNullOrWhiteSpace(empCode))
                        {
                            command.Parameters.Add("@Salesman", SqlDbType.NVarChar).Value = empCode;
                        }

                        using (SqlDataReader oReader = command.ExecuteReader())
                        {
                            while (oReader.Read())
                            {
                                tlci = new TargetsLeadCalendarInfo(
                                    oReader.GetInt32(0),
                                    oReader.GetDecimal(1)
                                );
                            }
                        }
                    }
                }

                return tlci;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:GetTargetsLeadCalendarInfo", $"StoreCode: {storeCode}|| Employee Code: {empCode}");
                return null;
            }
        }

        /// <summary>
        /// Check before redistribution: for each locked target it asks whether that person's summed
        /// and rounded wif budget for the category and day still equals the original_target the
        /// client saw. Returns an empty list when all match, a single message otherwise, and null
        /// after a logged failure. Null data or null LockedTargets are thrown and then caught here,
        /// so they also return null.
        /// </summary>
        public List<string> ValidateTargetsRedistribution(TeamTargetsRedistribution data, DateTime refDate = default(DateTime))
        {
            try
            {
                // default(DateTime) stands for "not given" and is replaced by now; only the date
                // part is used later.
                if (refDate == default(DateTime))
                {
                    refDate = DateTime.Now;
                }

                if (data == null)
                {
                    throw new ArgumentNullException();
                }

                if (data.LockedTargets == null)
                {
                    throw new ArgumentNullException("LockedTargets should not be null."
                        + "[ValidateTargetsRedistribution]");
                }

                var errors = new List<string>();
                var queries = new List<string>();

                string person_ids = string.Join(",", data.LockedTargets.Select(lt => lt.person_id));

                data.LockedTargets.ForEach(t =>
                {
                    // One boolean query per locked person; two locked people give two SELECT
                    // EXISTS lines joined by UNION below.
                    queries.Add($"SELECT EXISTS( SELECT person_id FROM helper WHERE person_id = {t.person_id} AND target_value = {t.original_target} )");
                });

                string category = data.TargetsCategory == null ? null : data.TargetsCategory.Replace("'", "''");

                // The CTE sums each person's rows for the category and day and rounds to a whole
                // number, so original_target must be whole too. Example: rows of 120.4 and 130.3
                // sum to 250.7, which rounds to 251.
                string validationQuery = $@"
				WITH helper AS (
					SELECT p.person_id,ROUND(SUM(budget_value_wif)) target_value
					FROM company_store_salesman_target csst
					JOIN person p ON p.employee_code = csst.employee
					WHERE p.person_id IN ({person_ids}) AND category in ('{category}') AND trndate = '{refDate.ToString("yyyy-MM-dd")}'::date
					GROUP BY p.person_id,employee
				)";


                // " UNION " is appended after every query and the final seven characters, the last
                // " UNION ", are removed. UNION collapses duplicate booleans, which is enough
                // because only the presence of a false matters. An empty LockedTargets list leaves
                // nothing to join, so the text is not valid SQL and the call ends in the catch
                // with null.
                queries.ForEach((q) =>
                {
                    validationQuery += q + " UNION ";
                });
                validationQuery = validationQuery.Remove(validationQuery.Length - 7);

                var results = new List<bool>();

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    results = sql.Query<bool>(validationQuery).ToList();

                }

                if (results.Any(r => { return !r; }))
                {
                    errors.Add("Targets have changed since the last time they were refreshed!");
                }


                return errors;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:ValidateTargetsRedistribution", "");
                return null;
            }
        }

        /// <summary>
        /// Redistribute targets to Team members using weighted proportioning.
        /// </summary>
        /// <param name="data">Stripped down info about the targets CategoryCode</param>
        /// <param name="refDate">The target date; defaults to the current date</param>
        /// <returns></returns>
        public bool RedistributeTeamTargets(TeamTargetsRedistribution data, DateTime refDate = default(DateTime))
        {
            // Moves target between salesmen of one store, category and day. Each locked salesman's
            // total is set to the locked value, and TargetDifference is spread evenly over the
            // remaining rows of everyone else. All updates run in one transaction; any failure
            // rolls back, logs and rethrows, so the method either returns true or throws.
            try
            {

                if (refDate == default(DateTime))
                {
                    refDate = DateTime.Now;
                }

                string refDateString = refDate.ToString("yyyy-MM-dd");

                CompanyManager compManager = new CompanyManager(this.db);

                // A dot decimal separator keeps the numbers written into the SQL valid in any
                // current culture.
                NumberFormatInfo nfi = new NumberFormatInfo();

                nfi.NumberDecimalSeparator = ".";

                // Employee codes are quoted with apostrophes doubled and joined for the NOT IN
                // lists; codes A1 and B'2 give 'A1','B''2'.
                string person_codes = string.Join(",", data.LockedTargets.Select(lt => { return $"'{lt.employee_code.Replace("'", "''")}'"; }));

                string storeCode = compManager.getCompanyStoreByID(data.StoreID).store_code;

                // An empty store code stops the call before any SQL is run.
                if (string.IsNullOrEmpty(storeCode))
                {
                    throw new InvalidOperationException(string.Format("Target Store not found.[RedistributeTeamTargets][StoreID:{0}]"
                        , data.StoreID));
                }

                string store_code = storeCode.Replace("'", "''");

                string category = data.TargetsCategory.Replace("'", "''");

                // Counts target rows, not people, of the salesmen who are not locked; this row
                // count is the divisor for the increase below.
                string salesmenCountQuery = $@"
							SELECT count(table_id)
							FROM company_store_salesman_target csst
							WHERE employee NOT IN ({person_codes}) AND store = '{store_code}' AND category = '{category}' AND trndate = '{refDateString}'::date;
				";
                int salesmenCount = 0;

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    salesmenCount = sql.Query<int>(salesmenCountQuery).First();
                }

                // Guards the division below: with no remaining rows the difference cannot be
                // spread.
                if (salesmenCount == 0)
                {
                    throw new InvalidOperationException($"Can not split to 0 remaining work hours. [RedistributeTeamTargets]");
                }

                // The three "original" updates only fill columns still at 0.0, so the first
                // redistribution snapshots the starting values and later runs keep that snapshot.
                // They must run before the budget updates, which overwrite budget_value_wif.
                var updateOriginalBudgetValueWif = $@"
				UPDATE company_store_salesman_target csst
					SET original_budget_value_wif = budget_value_wif
				WHERE original_budget_value_wif = 0.0 AND  csst.trndate = '{refDateString}'::date  AND csst.store = '{store_code}' AND csst.category = '{category}';
				";

                var updateOriginalBudgetMarginWif = $@"
				UPDATE company_store_salesman_target csst
					SET original_budget_margin_wif = budget_margin_wif
				WHERE original_budget_margin_wif = 0.0 AND csst.trndate = '{refDateString}'::date  AND csst.store = '{store_code}' AND csst.category = '{category}';
				";

                // original_margin_pct per employee is total margin divided by total value over
                // their rows; 250 margin on 1000 value gives 0.25.
                var updateOriginalMarginPct = $@"
				WITH helper AS (
					SELECT employee, (sum(budget_margin_wif)/sum(budget_value_wif)) margin_pct
					FROM company_store_salesman_target
					WHERE trndate = '{refDateString}'::date  AND store = '{store_code}' AND category = '{category}'
					GROUP BY employee
				)
				UPDATE company_store_salesman_target csst
				SET original_margin_pct = helper.margin_pct
				FROM helper
				WHERE original_margin_pct = 0.0 AND csst.trndate = '{refDateString}'::date  AND csst.store = '{store_code}' AND csst.category = '{category}' AND csst.employee=helper.employee
				";

                // A locked person's total is divided by their own row count, so each row gets an
                // equal share. The margin is that total times original_margin_pct, spread the same
                // way. Example: 800 locked over 8 rows is 100 per row, and with 0.25 the margin is
                // 25 per row. The "#.000" format writes 800 as 800.000.
                var updateLockedPerson = new List<string>(); data.LockedTargets.ForEach(lt =>
                {
                    updateLockedPerson.Add($@"
				UPDATE company_store_salesman_target
					SET budget_value_wif = {lt.locked_target_value.ToString("#.000", nfi)}::decimal/( SELECT COUNT(table_id) FROM company_store_salesman_target WHERE trndate = '{refDateString}'::date AND employee='{lt.employee_code.Replace("'", "''")}' AND store = '{store_code}' AND category = '{category}' ),
						budget_margin_wif = {(lt.locked_target_value * lt.original_margin_pct).ToString("#.000", nfi)}::decimal/( SELECT COUNT(table_id) FROM company_store_salesman_target WHERE trndate = '{refDateString}'::date AND employee='{lt.employee_code.Replace("'", "''")}' AND store = '{store_code}' AND category = '{category}' )
				WHERE trndate = '{refDateString}'::date AND employee='{lt.employee_code.Replace("'", "''")}' AND store = '{store_code}' AND category = '{category}';");
                });

                // Even share of the difference per remaining row; 300 over 6 rows adds 50 to each
                // row.
                var targetIncrease = data.TargetDifference / salesmenCount;

                var avgMarginPct = data.LockedTargets.Average(t => { return t.original_margin_pct; });

                var updatedSalesmenValueQuery = $@"
					UPDATE company_store_salesman_target
						SET budget_value_wif = budget_value_wif + ({targetIncrease.ToString("0.00000", nfi)})
					WHERE trndate = '{refDateString}'::date AND employee not in ({person_codes}) AND store = '{store_code}' AND category = '{category}';
					";

                // Margins of the salesmen who are not locked are recomputed from their original
                // margin rate times their new total, divided by their row count. Example: original
                // 300 margin on 1200 value is 25%; a new total of 1500 over 6 rows gives 62.5 per
                // row.
                var updateMarginValues = $@"
					WITH helper AS (
						SELECT employee, sum(budget_value_wif) target, (sum(original_budget_margin_wif)/sum(original_budget_value_wif)) margin_pct, count(table_id) workhours
					    FROM company_store_salesman_target
					    WHERE trndate = '{refDateString}'::date AND employee NOT IN ({person_codes}) AND store = '{store_code}' AND category = '{category}'
					    GROUP BY employee
					)
					UPDATE company_store_salesman_target csst
						SET budget_margin_wif = (helper.margin_pct*helper.target)/helper.workhours
					FROM helper
					WHERE csst.trndate = '{refDateString}'::date AND csst.employee not in ({person_codes}) AND csst.store = '{store_code}' AND csst.category = '{category}' AND csst.employee=helper.employee
				";

                // The order matters: snapshots first, then locked rows, then the increase, and the
                // margin recompute last because it reads the increased budget_value_wif.
                using (var trans = new SQLExecuteTrans(GetConnectionInfo()))
                {
                    try
                    {
                        trans.NonQuery(updateOriginalBudgetValueWif);
                        trans.NonQuery(updateOriginalBudgetMarginWif);
                        trans.NonQuery(updateOriginalMarginPct);
                        updateLockedPerson.ForEach((lt) =>
                        {
                            trans.NonQuery(lt);
                        });
                        trans.NonQuery(updatedSalesmenValueQuery);
                        trans.NonQuery(updateMarginValues);
                        trans.CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:RedistributeTeamTargets", string.Empty);
                        trans.RollbackTransaction();
                        throw;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:RedistributeTeamTargets", "");
                throw;
            }
        }

        /// <summary>
        /// Exports TargetSubmitAdminView rows whose submit_time lies between dateFrom and dateTo,
        /// both inclusive and passed as given strings, as Excel bytes. Returns null after a logged
        /// failure.
        /// </summary>
        public byte[] TargetsReport(string dateFrom, string dateTo)
        {

            try
            {
                PagingExtender extenderLoginActReport = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
					{
						new FilterNode("","","","")
						{
							key = "submit_time",
							mark = ">=",
							value = dateFrom
						},
						new FilterNode("","","","")
						{
							key = "submit_time",
							mark = "<=",
							value = dateTo
						}
					},
                    sort = new List<SortNode> { },
                    quickFilter = new List<FilterNode>() { }
                };

                List<TargetSubmitAdminView> results = new List<TargetSubmitAdminView>();

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    results = sql.Select<TargetSubmitAdminView>(extenderLoginActReport.GetExtender<TargetSubmitAdminView>(dbType.Postgre), false);
                }

                ExcelReport<TargetSubmitAdminView> oReport = new ExcelReport<TargetSubmitAdminView>();
                return oReport.ExportExcel(results, "Login Activity", true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:ExportTargetsSubmitsXls", string.Empty);
                return null;
            }

        }

        /// <summary>
        /// Excel export of the same view driven by grid paging state. Sort defaults to submit_time
        /// in the requested direction and is replaced by sortField when that is not blank. Filters
        /// are copied across key, mark and value. totalPages falls back to 1 when not positive, and
        /// non-numeric paging strings make int.Parse throw. On failure a workbook built from an
        /// empty list is returned instead of null.
        /// </summary>
        public byte[] exportXlsparams(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                List<SortNode> SortList = new List<SortNode>
				{
					new SortNode("", dbSortDirection.Ascending)
					{
						key = "submit_time",
						order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.Descending : dbSortDirection.Ascending
					}
				};
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    SortList = new List<SortNode>
					{
						new SortNode("", dbSortDirection.Ascending)
						{
							key = Paging.sortField,
							order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.Descending : dbSortDirection.Ascending
						}
					};

                }

                PagingExtender thePaging = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = 0,
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = SortList,
                    quickFilter = new List<FilterNode>() { }
                };
                dynamic data = new ExpandoObject();
                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    data = sql.Select<TargetSubmitAdminView>(thePaging.GetExtender<TargetSubmitAdminView>(dbType.Postgre), false);
                }

                return (new ExcelReport<TargetSubmitAdminView>()).ExportExcel(data as List<TargetSubmitAdminView>, "Company Users", true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:exportXlsparams", "");
                return (new ExcelReport<int>()).ExportExcel(new List<int>(), "Error", false);
            }
        }

        /// <summary>
        /// This method is used to get which tabs should be displayed in the complex
        /// </summary>
        /// <param name="storeCode">Store Id</param>
        /// <param name="targetDate">Target date for week</param>
        /// <returns>List of strings that are the existing category tabs</returns>
        public List<string> AvailableTargetsTabs(string storeCode, DateTime targetDate)
        {
            // Returns the distinct categories present in the salesman target rows for the store
            // and day, in no set order since the query has no ORDER BY. On any error the four
            // default categories are returned so the caller still has tabs to show.
            try
            {
                var query = $@"
				SELECT  distinct category
				FROM company_store_salesman_target
				Where store= '{storeCode.Replace("'", "''")}' AND trndate= '{ targetDate.ToString("yyyy-MM-dd") }';
				";

                using (var sql = new SQLExecute(GetConnectionInfo()))
                {
                    return sql.Query<string>(query).ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TargetsManager:exportXlsparams", "");
                return new List<string> { "GENERIC", "TELECOMS", "TECH", "HOME" };
            }
        }

        /// <summary>
        /// True only when the timetravel app setting exists and parses exactly as yyyyMMddHHmmss
        /// under the invariant culture, meaning fourteen digits for year, month, day, hour, minute
        /// and second with no separators.
        /// </summary>
        public bool HasTimeTravelConfig()
        {
            var timeTravelSettings = "yyyyMMddHHmmss";
            if (ConfigurationManager.AppSettings["timetravel"] != null)
            {
                var dateForTimeTravel = ConfigurationManager.AppSettings["timetravel"];
                if (DateTime.TryParseExact(dateForTimeTravel, timeTravelSettings, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the parsed timetravel value, with an unspecified DateTimeKind, or DateTime.Now
        /// when the setting is missing or does not parse. Because both paths return a DateTime,
        /// callers use HasTimeTravelConfig to tell them apart.
        /// </summary>
        public System.DateTime GetTimeTravelConfig()
        {
            var timeTravelSettings = "yyyyMMddHHmmss";
            if (ConfigurationManager.AppSettings["timetravel"] != null)
            {
                var dateForTimeTravel = ConfigurationManager.AppSettings["timetravel"];
                if (DateTime.TryParseExact(dateForTimeTravel, timeTravelSettings, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate))
                {
                    return parsedDate;
                }
            }

            return DateTime.Now;
        }
    }

}
