/*
 * Builds one store's daily target view from database rows. The constructor loads store settings
 * first, then initFromDbTargetList fills each category's initial (adj) and current what-if (wif)
 * sales and margin targets, the group and overall totals, the actual sales and margin, and the
 * hour-based KPIs. Recalculate later runs again over the current targets: it caps each category,
 * derives its margins and re-totals. Every category keeps an _init value beside its current one,
 * and the *_changed properties compare the two. The per-category increment limits and steps set by
 * LoadSettings are read by Recalculate through SetAllowIncrement and ApplyTargetThreshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Security.Permissions;
using Newtonsoft.Json.Linq;
using DataAnnotationsExtensions;
using System.Text.RegularExpressions;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// DTO Class encapsulating updateable table DbSalesmanTarget fields
    /// </summary>
    public class StoreTarget
    {
        /// <summary>
        /// Cost of one workhour, used for store_oper_cost_perhour and store_oper_cost_actual; 7
        /// stays in effect when LoadSettings receives null.
        /// </summary>
        private decimal workhour_cost = 7M;
        /// <summary>
        /// Percent above a category's initial target that marks its threshold, e.g. init 1000 with
        /// 10 gives 1100; each limit keeps its default of 10 unless LoadSettings replaces it.
        /// </summary>
        private decimal incr_limit_pct_mda = 10M;//percent
        private decimal incr_limit_pct_ac = 10M;
        private decimal incr_limit_pct_sda = 10M;
        private decimal incr_limit_pct_bg = 10M;
        private decimal incr_limit_pct_com = 10M;
        private decimal incr_limit_pct_tel = 10M;
        private decimal incr_limit_pct_rest = 10M;
        
        /// <summary>
        /// Leaves every computed value at its default; the incr_step_* properties stay 0 here, so
        /// ApplyTargetThreshold subtracts nothing until they are set.
        /// </summary>
        public StoreTarget() { }

        /// <summary>
        /// StoreTarget View Param
        /// </summary>
        /// <param name="tgtList"></param>
        /// <param name="salesmanTgtList"></param>
        /// <param name="salesmanActList"></param>
        /// <param name="targetHeader"></param>
        /// <param name="previewTargetTime"></param>
        /// <param name="storeSettings"></param>
        /// <param name="storeOperHours"></param>
        public StoreTarget(List<DbStoreTarget> tgtList, //used for sales target
                           List<DbSalesmanTarget> salesmanTgtList, //used for operation time counting
                           List<DbSalesmanActual> salesmanActList, //used for actual sales count
                           DbStoreTargetHeader targetHeader,
                           TimeSpan previewTargetTime, //current operating time
                           CompanyStoresSettings storeSettings,
                           List<DbStoreOperationHours> storeOperHours)
        {
            // Default steps of 100 are set before LoadSettings so that configured steps, when
            // present, overwrite them.
            incr_step_mda = 100;
            incr_step_ac = 100;
            incr_step_sda = 100;
            incr_step_bg = 100;
            incr_step_com = 100;
            incr_step_tel = 100;
            incr_step_rest = 100;
            // Settings must be loaded before initFromDbTargetList because workhour_cost feeds the
            // cost KPIs; the seedTime that LoadSettings sets is then replaced by
            // initFromDbTargetList.
            LoadSettings(storeSettings);
            getLatestDailyTargetTime(salesmanTgtList, previewTargetTime);
            // Does all of the data population; the lists and targetHeader are read directly, so a
            // null argument throws.
            initFromDbTargetList(tgtList, salesmanTgtList, salesmanActList, targetHeader, previewTargetTime, storeOperHours);
        }

        /// <summary>
        /// JS submit datetime constraint:hours&minutes
        /// </summary>
        TimeSpan submit_until { get; set; }
        /// <summary>
        /// Formats submit_until as zero-padded hours and minutes, e.g. 9h 5m gives "09:05"; days
        /// and seconds are dropped.
        /// </summary>
        public string submit_until_descr {
            get {
                return String.Concat(submit_until.Hours.ToString("D2"), ":", submit_until.Minutes.ToString("D2"));
            }
        }
        /// <summary>
        /// initial datetime of the current target preview,, based on the urlParam value
        /// </summary>
        DateTime seedTime { get; set; }
        /// <summary>
        /// If current viewTime is less than specified submit time limit (by admins)
        /// </summary>
        public bool can_submit
        {
            // Compares only the time of day, e.g. seed 14:00 against a limit of 15:30 is true,
            // while exactly 15:30 is false; with no settings loaded submit_until is zero, so the
            // result is false.
            get { return this.seedTime.TimeOfDay < submit_until; }
        }

        #region Step Increment

        /// <summary>
        /// Amount that Recalculate takes off a category target in one pass when the target is more
        /// than this step above its threshold.
        /// </summary>
        public decimal incr_step_mda { get; set; }
        public decimal incr_step_ac { get; set; }
        public decimal incr_step_sda { get; set; }
        public decimal incr_step_bg { get; set; }
        public decimal incr_step_com { get; set; }
        public decimal incr_step_tel { get; set; }
        public decimal incr_step_rest { get; set; }

        #endregion

        public DateTime trndate { get; set; }
        public string store { get; set; }
        public decimal total_sales_actual { get; set; }
        public decimal total_sales_target { get; set; }
        /// <summary>
        /// Filled from the header's budget_value, while total_sales_target comes from
        /// budget_value_wif and the _adj value from budget_value_adj;
        /// normalizeTargetTotalsPrecisionDeviation pulls the first two onto _adj when they are
        /// within 1.
        /// </summary>
        public decimal total_sales_target_init { get; set; }
        public decimal total_sales_target_adj { get; set; }
        public decimal total_sales_actual_to_target_pct { get; set; }
        public bool total_sales_target_adj_changed
        {
            // Both values are rounded to whole numbers (Math.Round uses banker's rounding for
            // decimals), so 1000.4 and 1000.2 count as unchanged.
            get { return Math.Round(total_sales_target_adj) != Math.Round(total_sales_target_init); }
        }
        public decimal total_margin_actual { get; set; }
        public decimal total_margin_target { get; set; }
        public decimal total_margin_target_init { get; set; }
        public bool total_margin_target_changed
        {
            // Exact decimal comparison, unlike the rounded comparison used for total sales.
            get { return total_margin_target != total_margin_target_init; }
        }

        /// <summary>
        /// Group totals: home is mda+ac+sda, tech is bg+com, and tel and rest each hold a single
        /// category; both initFromDbTargetList and Recalculate rebuild them.
        /// </summary>
        public decimal hometotal_sales_target { get; set; }
        public decimal hometotal_sales_target_init { get; set; }
        public bool hometotal_sales_target_changed
        {
            get { return hometotal_sales_target != hometotal_sales_target_init; }
        }

        public decimal techtotal_sales_target { get; set; }
        public decimal techtotal_sales_target_init { get; set; }
        public bool techtotal_sales_target_changed
        {
            get { return techtotal_sales_target != techtotal_sales_target_init; }
        }

        public decimal teltotal_sales_target { get; set; }
        public decimal teltotal_sales_target_init { get; set; }
        public bool teltotal_sales_target_changed
        {
            get { return teltotal_sales_target_init != teltotal_sales_target; }
        }

        public decimal resttotal_sales_target { get; set; }
        public decimal resttotal_sales_target_init { get; set; }
        public bool resttotal_sales_target_changed
        {
            get { return resttotal_sales_target_init != resttotal_sales_target; }
        }

        public decimal mda_sales_target { get; set; }
        public decimal mda_sales_target_init { get; set; }
        public decimal mda_margin { get; set; }
        public decimal mda_margin_init { get; set; }
        /// <summary>
        /// Recalculate multiplies the sales target by this value directly, with no division by 100,
        /// to get the margin.
        /// </summary>
        public decimal mda_sales_margin_pct { get; set; }
        /// <summary>
        /// Set by Recalculate to true once the current target reaches the initial target plus the
        /// category's limit percent.
        /// </summary>
        public bool mda_disable_incr { get; set; }
        /// <summary>
        /// Exact comparison, so a difference in the fifth decimal already counts as a change.
        /// </summary>
        public bool mda_sales_target_changed
        {
            get { return mda_sales_target_init != mda_sales_target; }
        }
        public bool mda_margin_changed
        {
            get { return mda_margin_init != mda_margin; }
        }

        /// <summary>
        /// Recalculate treats ac differently from the other categories: a target within 0.01 of its
        /// initial value is reset to that value.
        /// </summary>
        public decimal ac_sales_target { get; set; }
        public decimal ac_sales_target_init { get; set; }
        public decimal ac_margin { get; set; }
        public decimal ac_margin_init { get; set; }
        public decimal ac_sales_margin_pct { get; set; }
        public bool ac_disable_incr { get; set; }
        public bool ac_sales_target_changed
        {
            get { return ac_sales_target_init != ac_sales_target; }
        }
        public bool ac_margin_changed
        {
            get { return ac_margin_init != ac_margin; }
        }

        public decimal sda_sales_target { get; set; }
        public decimal sda_sales_target_init { get; set; }
        public decimal sda_margin { get; set; }
        public decimal sda_margin_init { get; set; }
        public decimal sda_sales_margin_pct { get; set; }
        public bool sda_disable_incr { get; set; }
        public bool sda_sales_target_changed
        {
            get { return sda_sales_target_init != sda_sales_target; }
        }
        public bool sda_margin_changed
        {
            get { return sda_margin_init != sda_margin; }
        }

        public decimal bg_sales_target { get; set; }
        public decimal bg_sales_target_init { get; set; }
        public decimal bg_margin { get; set; }
        public decimal bg_margin_init { get; set; }
        public decimal bg_sales_margin_pct { get; set; }
        public bool bg_disable_incr { get; set; }
        public bool bg_sales_target_changed
        {
            get { return bg_sales_target_init != bg_sales_target; }
        }
        public bool bg_margin_changed
        {
            get { return bg_margin_init != bg_margin; }
        }

        public decimal com_sales_target { get; set; }
        public decimal com_sales_target_init { get; set; }
        public decimal com_margin { get; set; }
        public decimal com_margin_init { get; set; }
        public decimal com_sales_margin_pct { get; set; }
        public bool com_disable_incr { get; set; }
        public bool com_sales_target_changed
        {
            get { return com_sales_target_init != com_sales_target; }
        }
        public bool com_margin_changed
        {
            get { return com_margin_init != com_margin; }
        }

        public decimal tel_sales_target { get; set; }
        public decimal tel_sales_target_init { get; set; }
        public decimal tel_margin { get; set; }
        public decimal tel_margin_init { get; set; }
        public decimal tel_sales_margin_pct { get; set; }
        public bool tel_disable_incr { get; set; }
        public bool tel_sales_target_changed
        {
            get { return tel_sales_target_init != tel_sales_target; }
        }
        public bool tel_margin_changed
        {
            get { return tel_margin_init != tel_margin; }
        }

        /// <summary>
        /// rest sums every row whose category contains 08, 09 or 10, rounded to whole numbers; the
        /// other categories take one row at five decimals.
        /// </summary>
        public decimal rest_sales_target { get; set; }
        public decimal rest_sales_target_init { get; set; }
        public decimal rest_margin { get; set; }
        public decimal rest_margin_init { get; set; }
        public decimal rest_sales_margin_pct { get; set; }
        public bool rest_disable_incr { get; set; }
        public bool rest_sales_target_changed
        {
            get { return rest_sales_target_init != rest_sales_target; }
        }
        public bool rest_margin_changed
        {
            get { return rest_margin_init != rest_margin; }
        }
       
        /// <summary>
        /// Total Store Operation Hours (derived from configuration)
        /// </summary>
        public int store_oper_hours_total { get; set; }

        /// <summary>
        /// Total Store Operation Hours that have elapsed (based on selected view datetime)
        /// </summary>
        public int store_oper_hours_passed { get; set; }
        /// <summary>
        /// Rounds to three decimals and then truncates to int, e.g. 5 of 12 hours gives 41.667 and
        /// then 41; returns 0 when the total is 0.
        /// </summary>
        public int store_oper_hours_passed_pct {
            get
            {
                if (this.store_oper_hours_total != 0)
                {
                    return (int)Math.Round((decimal)this.store_oper_hours_passed / store_oper_hours_total * 100.00m, 3);
                }
                return 0;
            }
        }

        /// <summary>
        /// Target is the total sales target over all workhours; actual is actual sales over the
        /// workhours passed.
        /// </summary>
        public decimal sales_per_workhour_target { get; set; }
        public decimal sales_per_workhour_actual { get; set; }
        /// <summary>
        /// -1 when actual sales per workhour are below target, 1 when above, 0 when equal.
        /// </summary>
        public int sales_per_workhour_indic { get; set; }

        public int workhours_total { get; set; }
        /// <summary>
        /// Number of salesman target rows with trntime at or before the preview time; each row
        /// counts, even when several share a time.
        /// </summary>
        public int workhours_passed { get; set; }
        public decimal workhours_passed_pct { get; set; }

        /// <summary>
        /// Workhours total * Workhour cost
        /// </summary>
        public decimal store_oper_cost_actual { get; set; }

        /// <summary>
        /// Workhours total * Workhour cost / Store Operation Hours
        /// </summary>
        public decimal store_oper_cost_perhour { get; set; }
        
        /// <summary>
        /// Total Actual Sales/ Store Operation Hours that have elapsed
        /// </summary>
        public decimal store_sales_perhour { get; set; }
        /// <summary>
        /// -1 when the operating cost per hour exceeds sales per hour, 1 when it is below, 0 when
        /// equal.
        /// </summary>
        public int store_oper_cost_sales_indic { get; set; }

        /// <summary>
        /// Productivity Factor pct, Minimized to 100 pct cap
        /// </summary>
        public decimal productivity_factor_pct { get; set; }
        /// <summary>
        /// Latest of the first target row's create_date and the newest actual row's create_date.
        /// </summary>
        public DateTime last_update { get; set; }

        /// <summary>
        /// Find the latest submit time out of daily targets
        /// </summary>
        /// <param name="salesmanTgtDailyList"></param>
        /// <returns></returns>
        public DateTime getLatestDailyTargetTime(List<DbSalesmanTarget> salesmanTgtDailyList, TimeSpan? specificTime = null)
        {
            var now = DateTime.Now;
            // The maximum date and maximum time are taken independently and can come from
            // different rows; on an empty list both fall back to DateTime.Now.
            var maxDate = salesmanTgtDailyList.Count > 0 ? salesmanTgtDailyList.Max(st => st.trndate) : now;
            var maxTime = salesmanTgtDailyList.Count > 0 ? salesmanTgtDailyList.Max(st => st.trntime) : now.TimeOfDay;
            
            // With a requested time, the earlier of it and the latest row time is added to
            // maxDate, e.g. latest 18:00 and requested 14:00 gives 14:00, while requested 20:00
            // gives 18:00.
            if (specificTime == null)
            {
                return maxDate.Add(maxTime);
            }
            else 
            { 
                //max available submit time > requested in url
                return specificTime < maxTime ? maxDate.Add((TimeSpan)specificTime) : maxDate.Add(maxTime);
            }
        }

        /// <summary>
        /// Init DTO entity properties
        /// </summary>
        /// <param name="tgtList"></param>
        /// <param name="salesmanTgtList"></param>
        /// <param name="salesmanActList"></param>
        /// <param name="targetHeader"></param>
        /// <param name="previewTargetTime"></param>
        /// <param name="storeHours"></param>
        public void initFromDbTargetList(List<DbStoreTarget> tgtList, List<DbSalesmanTarget> salesmanTgtList, List<DbSalesmanActual> salesmanActList, DbStoreTargetHeader targetHeader, TimeSpan previewTargetTime, List<DbStoreOperationHours> storeHours)
        {
            #region Target-Actual Calculation

            // Keeps only whole hours on a fixed date, e.g. 14:45 becomes 14:00, so
            // previewTargetTime must be under 24 hours or the DateTime constructor throws.
            var seedDate = new DateTime(1900, 1, 1, (int)previewTargetTime.TotalHours, 0, 0);
            this.seedTime = seedDate;

            // Store and date come from the first target row; an empty list gives default(DateTime)
            // and null.
            this.trndate = tgtList.Select(t => t.trndate).FirstOrDefault();
            this.store = tgtList.Select(t => t.store).FirstOrDefault();
            #region Mda

            // A category is found by substring match and its first matching row is used; a missing
            // category gives 0. The adj columns become the _init values.
            this.mda_sales_target_init = Math.Round(tgtList.Where(t => t.category.Contains("01")).Select(t => t.budget_value_adj).FirstOrDefault(), 5);
            this.mda_margin_init = Math.Round(tgtList.Where(t => t.category.Contains("01")).Select(t => t.budget_margin_adj).FirstOrDefault(), 5);
            this.mda_sales_margin_pct = Math.Round(tgtList.Where(t => t.category.Contains("01")).Select(t => t.budget_margin_pct).FirstOrDefault(), 2);

            // The wif columns become the current, editable targets that Recalculate works on.
            this.mda_sales_target = Math.Round(tgtList.Where(t => t.category.Contains("01")).Select(t => t.budget_value_wif).FirstOrDefault(), 5);
            this.mda_margin = Math.Round(tgtList.Where(t => t.category.Contains("01")).Select(t => t.budget_margin_wif).FirstOrDefault(), 5);

            #endregion

            #region Bg

            this.bg_sales_target_init = Math.Round(tgtList.Where(t => t.category.Contains("02")).Select(t => t.budget_value_adj).FirstOrDefault(), 5);
            this.bg_margin_init = Math.Round(tgtList.Where(t => t.category.Contains("02")).Select(t => t.budget_margin_adj).FirstOrDefault(), 5);
            this.bg_sales_margin_pct = Math.Round(tgtList.Where(t => t.category.Contains("02")).Select(t => t.budget_margin_pct).FirstOrDefault(), 2);

            this.bg_sales_target = Math.Round(tgtList.Where(t => t.category.Contains("02")).Select(t => t.budget_value_wif).FirstOrDefault(), 5);
            this.bg_margin = Math.Round(tgtList.Where(t => t.category.Contains("02")).Select(t => t.budget_margin_wif).FirstOrDefault(), 5);
            #endregion

            #region Sda

            this.sda_sales_target_init = Math.Round(tgtList.Where(t => t.category.Contains("03")).Select(t => t.budget_value_adj).FirstOrDefault(), 5);
            this.sda_margin_init = Math.Round(tgtList.Where(t => t.category.Contains("03")).Select(t => t.budget_margin_adj).FirstOrDefault(), 5);
            this.sda_sales_margin_pct = Math.Round(tgtList.Where(t => t.category.Contains("03")).Select(t => t.budget_margin_pct).FirstOrDefault(), 2);

            this.sda_sales_target = Math.Round(tgtList.Where(t => t.category.Contains("03")).Select(t => t.budget_value_wif).FirstOrDefault(), 5);
            this.sda_margin = Math.Round(tgtList.Where(t => t.category.Contains("03")).Select(t => t.budget_margin_wif).FirstOrDefault(), 5);
            #endregion

            #region Ac

            this.ac_sales_target_init = Math.Round(tgtList.Where(t => t.category.Contains("04")).Select(t => t.budget_value_adj).FirstOrDefault(), 5);
            this.ac_margin_init = Math.Round(tgtList.Where(t => t.category.Contains("04")).Select(t => t.budget_margin_adj).FirstOrDefault(), 5);
            this.ac_sales_margin_pct = Math.Round(tgtList.Where(t => t.category.Contains("04")).Select(t => t.budget_margin_pct).FirstOrDefault(), 2);

            this.ac_sales_target = Math.Round(tgtList.Where(t => t.category.Contains("04")).Select(t => t.budget_value_wif).FirstOrDefault(), 5);
            this.ac_margin = Math.Round(tgtList.Where(t => t.category.Contains("04")).Select(t => t.budget_margin_wif).FirstOrDefault(), 5);
            #endregion

            #region Com

            this.com_sales_target_init = Math.Round(tgtList.Where(t => t.category.Contains("06")).Select(t => t.budget_value_adj).FirstOrDefault(), 5);
            this.com_margin_init = Math.Round(tgtList.Where(t => t.category.Contains("06")).Select(t => t.budget_margin_adj).FirstOrDefault(), 5);
            this.com_sales_margin_pct = Math.Round(tgtList.Where(t => t.category.Contains("06")).Select(t => t.budget_margin_pct).FirstOrDefault(), 2);

            this.com_sales_target = Math.Round(tgtList.Where(t => t.category.Contains("06")).Select(t => t.budget_value_wif).FirstOrDefault(), 5);
            this.com_margin = Math.Round(tgtList.Where(t => t.category.Contains("06")).Select(t => t.budget_margin_wif).FirstOrDefault(), 5);
            #endregion

            #region Tel

            this.tel_sales_target_init = Math.Round(tgtList.Where(t => t.category.Contains("07")).Select(t => t.budget_value_adj).FirstOrDefault(), 5);
            this.tel_margin_init = Math.Round(tgtList.Where(t => t.category.Contains("07")).Select(t => t.budget_margin_adj).FirstOrDefault(), 5);
            this.tel_sales_margin_pct = Math.Round(tgtList.Where(t => t.category.Contains("07")).Select(t => t.budget_margin_pct).FirstOrDefault(), 2);

            this.tel_sales_target = Math.Round(tgtList.Where(t => t.category.Contains("07")).Select(t => t.budget_value_wif).FirstOrDefault(), 5);
            this.tel_margin = Math.Round(tgtList.Where(t => t.category.Contains("07")).Select(t => t.budget_margin_wif).FirstOrDefault(), 5);
            #endregion

            #region Rest

            // A row is counted once even if its category contains more than one of the three
            // codes, because the filter is a single OR.
            this.rest_sales_target_init = Math.Round(tgtList.Where(t => t.category.Contains("08") || t.category.Contains("09") || t.category.Contains("10")).Select(t => t.budget_value_adj).Sum());
            this.rest_margin_init = Math.Round(tgtList.Where(t => t.category.Contains("08") || t.category.Contains("09") || t.category.Contains("10")).Select(t => t.budget_margin_adj).Sum());
            // This summed percent is overwritten by the margin-weighted result computed just
            // below.
            this.rest_sales_margin_pct = Math.Round(tgtList.Where(t => t.category.Contains("08") || t.category.Contains("09") || t.category.Contains("10")).Select(t => t.budget_margin_pct).Sum(), 2);

            // Each of the three rows' margin percents is weighted by that row's share of their
            // combined budget_margin.
            this.rest_sales_margin_pct = this.calculateRestMarginPct
                (
                    Math.Round(tgtList.Where(t => t.category.Contains("08")).Select(t => t.budget_margin).FirstOrDefault()),
                    Math.Round(tgtList.Where(t => t.category.Contains("09")).Select(t => t.budget_margin).FirstOrDefault()),
                    Math.Round(tgtList.Where(t => t.category.Contains("10")).Select(t => t.budget_margin).FirstOrDefault()),

                    Math.Round(tgtList.Where(t => t.category.Contains("08")).Select(t => t.budget_margin_pct).FirstOrDefault(), 2),
                    Math.Round(tgtList.Where(t => t.category.Contains("09")).Select(t => t.budget_margin_pct).FirstOrDefault(), 2),
                    Math.Round(tgtList.Where(t => t.category.Contains("10")).Select(t => t.budget_margin_pct).FirstOrDefault(), 2)
                );

            this.rest_sales_target = Math.Round(tgtList.Where(t => t.category.Contains("08") || t.category.Contains("09") || t.category.Contains("10")).Select(t => t.budget_value_wif).Sum());
            this.rest_margin = Math.Round(tgtList.Where(t => t.category.Contains("08") || t.category.Contains("09") || t.category.Contains("10")).Select(t => t.budget_margin_wif).Sum());
            #endregion

            this.normalizeBudgetWifAndAdjusted();

            #region Group Totals
            // Group totals are summed from the already rounded category values.
            this.hometotal_sales_target_init = this.mda_sales_target_init + this.ac_sales_target_init + this.sda_sales_target_init;
            this.hometotal_sales_target = this.mda_sales_target + this.ac_sales_target + this.sda_sales_target;

            this.techtotal_sales_target_init = this.bg_sales_target_init + this.com_sales_target_init;
            this.techtotal_sales_target = this.bg_sales_target + this.com_sales_target;

            this.teltotal_sales_target_init = this.tel_sales_target_init;
            this.teltotal_sales_target = this.tel_sales_target;

            this.resttotal_sales_target_init = this.rest_sales_target_init;
            this.resttotal_sales_target = this.rest_sales_target;

            // Overall totals come from the header, not from the category sums, so they can differ
            // from the group totals until Recalculate re-sums them.
            this.total_sales_target_init = targetHeader.budget_value;
            this.total_sales_target = targetHeader.budget_value_wif;
            this.total_sales_target_adj = targetHeader.budget_value_adj;

            // Pulls the header totals onto the adjusted total when they lie within 1 of it.
            this.normalizeTargetTotalsPrecisionDeviation();

            // Sums actual_value over rows for this store on the same calendar day as trndate; the
            // non-short-circuit & evaluates every condition but gives the same result as &&.
            this.total_sales_actual = salesmanActList
                    .Where(st => st.store == this.store & st.trndate.Year == this.trndate.Year & st.trndate.Month == this.trndate.Month & st.trndate.Day == this.trndate.Day)
                    .Select(st => st.actual_value)
                    .Sum();
            // e.g. actual 1500 against target 2000 gives 75.0; a zero target gives 0 instead of
            // dividing.
            this.total_sales_actual_to_target_pct = this.total_sales_target == 0 ? 0 : Math.Round(this.total_sales_actual / this.total_sales_target * 100.0M, 1);

            this.total_margin_target_init = targetHeader.budget_margin;
            this.total_margin_target = targetHeader.budget_margin_wif;
            this.total_margin_actual = salesmanActList
                    .Where(st => st.store == this.store & st.trndate.Year == this.trndate.Year & st.trndate.Month == this.trndate.Month & st.trndate.Day == this.trndate.Day)
                    .Select(st => st.actual_margin)
                    .Sum();
            #endregion

            #region Store KPI
            #region --operation hours---
            // Counts distinct time slots up to the preview time, e.g. rows at 09:00, 09:00 and
            // 10:00 with preview 10:00 give 2.
            this.store_oper_hours_passed = salesmanTgtList
                    .Where(st => st.trntime <= previewTargetTime)
                    .Select(st => st.trntime)
                    .Distinct().Count();
            // Rounds to three decimals and then truncates, e.g. 37.6 becomes 37.
            this.workhours_total = (int)Math.Round(targetHeader.total_workhours, 3);
            // Uses the weekday of trndate to pick that day's opening span from the single
            // operation-hours row.
            this.store_oper_hours_total = GetStoreOperHoursCount(storeHours, this.trndate);
            #endregion

            #region --workhours---
            // Unlike store_oper_hours_passed, every row counts, so the three rows above give 3.
            this.workhours_passed = salesmanTgtList
                    .Where(st => st.trntime <= previewTargetTime)
                    .Count();
            // e.g. 10 of 40 workhours gives 25.0; zero total gives 0.
            this.workhours_passed_pct = this.workhours_total == 0 ? 0 : Math.Round((decimal)this.workhours_passed / this.workhours_total * 100, 1);
            #endregion

            #region --store operation cost/sales--
            // Cost per hour spreads the whole day's workhours over the full opening hours, e.g. 40
            // × 7 / 10 = 28, while sales per hour divide by elapsed hours only.
            this.store_oper_cost_perhour = this.store_oper_hours_total == 0 ? 0 : this.workhours_total * this.workhour_cost / this.store_oper_hours_total;
            this.store_sales_perhour = this.store_oper_hours_passed == 0 ? 0 : this.total_sales_actual / this.store_oper_hours_passed;
            this.store_oper_cost_sales_indic = 0;//equals
            if (this.store_oper_cost_perhour > this.store_sales_perhour) { this.store_oper_cost_sales_indic = -1; }//less
            if (this.store_oper_cost_perhour < this.store_sales_perhour) { this.store_oper_cost_sales_indic = 1; }//higher
            #endregion

            #region --sales per workhour--
            // Rounded to 2 decimals here; Recalculate rounds the same figure to 5.
            this.sales_per_workhour_target = Math.Round(this.workhours_total == 0 ? 0 : this.total_sales_target / this.workhours_total, 2);
            this.sales_per_workhour_actual = Math.Round(this.workhours_passed == 0 ? 0 : this.total_sales_actual / this.workhours_passed, 2);

            this.sales_per_workhour_indic = 0;//equals
            if (this.sales_per_workhour_actual < this.sales_per_workhour_target) { this.sales_per_workhour_indic = -1; }//less
            if (this.sales_per_workhour_actual > this.sales_per_workhour_target) { this.sales_per_workhour_indic = 1; }//higher
            #endregion

            #region -- productivity factor
            // Uses workhours passed, not the day's total, so the cost grows with the preview time.
            this.store_oper_cost_actual = this.workhours_passed * workhour_cost;
            this.productivity_factor_pct = Math.Round(
                                                           Math.Min(100M,
                                                                          (this.total_sales_actual == 0 ? 100 : this.store_oper_cost_actual / this.total_sales_actual * 100M)
                                                                   ), 2);
            #endregion

            #region Last Update Time
            // Starts from the first target row's create_date; an empty list yields
            // DateTime.MinValue.
            DateTime snapShotDateFromTarget = new DateTime(tgtList.Select(t => t.create_date).FirstOrDefault().Ticks);
            // When actuals exist, their newest create_date replaces the target row's date.
            if (salesmanActList.Count > 0) { snapShotDateFromTarget = new DateTime(salesmanActList.Max(d => d.create_date).Ticks); }
            // Takes the later of the two by comparing ticks.
            var lastUpdateDate = new DateTime(Math.Max(tgtList.Select(t => t.create_date).FirstOrDefault().Ticks, snapShotDateFromTarget.Ticks));
            this.last_update = lastUpdateDate;
            #endregion



            #endregion

            #endregion

        }

        /// <summary>
        /// Returns closing minus opening for the given weekday, e.g. Monday 9 to 21 gives 12;
        /// storeHours must hold exactly one row or Single throws InvalidOperationException.
        /// </summary>
        public int GetStoreOperHoursCount(List<DbStoreOperationHours> storeHours, DateTime seedDate)
        {
            switch (seedDate.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return storeHours.Single().monday_to - storeHours.Single().monday_from;

                case DayOfWeek.Tuesday:
                    return storeHours.Single().tuesday_to - storeHours.Single().tuesday_from;

                case DayOfWeek.Wednesday:
                    return storeHours.Single().wednesday_to - storeHours.Single().wednesday_from;

                case DayOfWeek.Thursday:
                    return storeHours.Single().thursday_to - storeHours.Single().thursday_from;

                case DayOfWeek.Friday:
                    return storeHours.Single().friday_to - storeHours.Single().friday_from;

                case DayOfWeek.Saturday:
                    return storeHours.Single().saturday_to - storeHours.Single().saturday_from;

                case DayOfWeek.Sunday:
                    return storeHours.Single().sunday_to - storeHours.Single().sunday_from;
            }
            return 0;
        }
        /// <summary>
        /// Margin-weighted average of three percents, e.g. margins 100, 300, 0 with percents 0.2,
        /// 0.4, 0.5 give 0.25×0.2 + 0.75×0.4 = 0.35; a zero margin total gives 0.
        /// </summary>
        public decimal calculateRestMarginPct(decimal aMargin, decimal bMargin, decimal cMargin,
                                              decimal aPct, decimal bPct, decimal cPct)
        {
            decimal A = 0M;
            decimal B = 0M;

            decimal total = aMargin + bMargin + cMargin;
            A = total == 0 ? 0 : aMargin / total;
            B = total == 0 ? 0 : bMargin / total;

            decimal C = total == 0 ? 0 : cMargin / total;

            return A * aPct + B * bPct + C * cPct;
        }
        public void normalizeBudgetWifAndAdjusted()
        {
        }

        /// <summary>
        /// For each category, Recalculate sets the disable flag from the target before capping,
        /// then caps the target, then either derives the margin from the percent or restores the
        /// initial margin. After that it re-sums the totals and KPIs and snaps the totals to the
        /// adjusted value. Actual values are not touched.
        /// </summary>
        public void Recalculate()
        {
            #region Request.Form[*]

            #region MDA

            // Flag uses the uncapped target, e.g. init 1000 and limit 10: 1100 is not below 1100,
            // so increments become disabled.
            this.mda_disable_incr = !SetAllowIncrement(this.mda_sales_target, this.mda_sales_target_init, this.incr_limit_pct_mda);

            // At most one step per call, e.g. init 1000, limit 10, step 100: 1250 becomes 1150,
            // while 1150 stays because 50 is not above 100.
            this.mda_sales_target = ApplyTargetThreshold(this.mda_sales_target, this.mda_sales_target_init, this.incr_limit_pct_mda, this.incr_step_mda);
            if (this.mda_sales_target != this.mda_sales_target_init)
            {
                // e.g. target 1200 with margin percent 0.25 gives 300; an unchanged target keeps
                // the stored initial margin instead.
                this.mda_margin = Math.Round(this.mda_sales_target * this.mda_sales_margin_pct, 5);
            }
            else 
            {
                this.mda_margin = this.mda_margin_init;
            }


            #endregion

            #region AC

            this.ac_disable_incr = !SetAllowIncrement(this.ac_sales_target, this.ac_sales_target_init, this.incr_limit_pct_ac);

            this.ac_sales_target = ApplyTargetThreshold(this.ac_sales_target, this.ac_sales_target_init, this.incr_limit_pct_ac, this.incr_step_ac);
            // A tolerance of 0.01 replaces exact comparison, and within it the target itself is
            // reset to its initial value as well as the margin.
            if (Math.Abs(this.ac_sales_target - this.ac_sales_target_init) > 0.01M)
            {
                this.ac_margin = Math.Round(this.ac_sales_target * this.ac_sales_margin_pct, 5);
            }
            else
            {
                this.ac_sales_target = this.ac_sales_target_init;
                this.ac_margin = this.ac_margin_init;
            }

            #endregion

            #region SDA

            this.sda_disable_incr = !SetAllowIncrement(this.sda_sales_target, this.sda_sales_target_init, this.incr_limit_pct_sda);

            this.sda_sales_target = ApplyTargetThreshold(this.sda_sales_target, this.sda_sales_target_init, this.incr_limit_pct_sda, this.incr_step_sda);
            if (this.sda_sales_target != this.sda_sales_target_init)
            {
                this.sda_margin = Math.Round(this.sda_sales_target * this.sda_sales_margin_pct, 5);
            }
            else
            {
                this.sda_margin = this.sda_margin_init;
            }

            #endregion

            #region BG

            this.bg_disable_incr = !SetAllowIncrement(this.bg_sales_target, this.bg_sales_target_init, this.incr_limit_pct_bg);

            this.bg_sales_target = ApplyTargetThreshold(this.bg_sales_target, this.bg_sales_target_init, this.incr_limit_pct_bg, this.incr_step_bg);
            if (this.bg_sales_target != this.bg_sales_target_init)
            {
                this.bg_margin = Math.Round(this.bg_sales_target * this.bg_sales_margin_pct, 5);
            }
            else
            {
                this.bg_margin = this.bg_margin_init;
            }

            #endregion

            #region COM

            this.com_disable_incr = !SetAllowIncrement(this.com_sales_target, this.com_sales_target_init, this.incr_limit_pct_com);

            this.com_sales_target = ApplyTargetThreshold(this.com_sales_target, this.com_sales_target_init, this.incr_limit_pct_com, this.incr_step_com);
            if (this.com_sales_target != this.com_sales_target_init)
            {
                this.com_margin = Math.Round(this.com_sales_target * this.com_sales_margin_pct, 5);
            }
            else 
            {
                this.com_margin = this.com_margin_init;
            }

            #endregion

            #region TEL

            this.tel_disable_incr = !SetAllowIncrement(this.tel_sales_target, this.tel_sales_target_init, this.incr_limit_pct_tel);

            this.tel_sales_target = ApplyTargetThreshold(this.tel_sales_target, this.tel_sales_target_init, this.incr_limit_pct_tel, this.incr_step_tel);
            if (this.tel_sales_target != this.tel_sales_target_init)
            {
                this.tel_margin = Math.Round(this.tel_sales_target * this.tel_sales_margin_pct, 5);
            }
            else
            {
                this.tel_margin = this.tel_margin_init;
            }

            #endregion

            #region REST

            this.rest_disable_incr = !SetAllowIncrement(this.rest_sales_target, this.rest_sales_target_init, this.incr_limit_pct_rest);

            this.rest_sales_target = ApplyTargetThreshold(this.rest_sales_target, this.rest_sales_target_init, this.incr_limit_pct_rest, this.incr_step_rest);
            if (this.rest_sales_target != this.rest_sales_target_init)
            {
                this.rest_margin = Math.Round(this.rest_sales_target * this.rest_sales_margin_pct, 5);
            }
            else
            {
                this.rest_margin = this.rest_margin_init;
            }

            #endregion
            #endregion

            #region Targets Totalling
            // Group totals are rebuilt from the capped category targets.
            this.hometotal_sales_target = this.mda_sales_target + this.ac_sales_target + this.sda_sales_target;
            this.techtotal_sales_target = this.bg_sales_target + this.com_sales_target;
            this.teltotal_sales_target = this.tel_sales_target;
            this.resttotal_sales_target = this.rest_sales_target;

            // From here the overall target is the sum of the groups and no longer the header's wif
            // value.
            this.total_sales_target = hometotal_sales_target + techtotal_sales_target + teltotal_sales_target + resttotal_sales_target;

            // Overall margin is the sum of all seven category margins after this pass.
            this.total_margin_target = this.mda_margin + this.bg_margin + this.sda_margin + this.ac_margin + this.com_margin + this.tel_margin + this.rest_margin;

            #endregion

            #region KPI Section recalculation
            //Target/Actual
            this.total_sales_actual_to_target_pct = this.total_sales_target == 0 ? 0 : Math.Round(this.total_sales_actual / this.total_sales_target * 100.0M, 1);



            //Sales/Workhour Target
            this.sales_per_workhour_target = Math.Round(this.workhours_total == 0 ? 0 : this.total_sales_target / this.workhours_total, 5);
            #endregion

            // Run again because the re-summed total can drift slightly from the adjusted total.
            this.normalizeTargetTotalsPrecisionDeviation();
        }

        /// <summary>
        /// Snaps the initial and current totals to total_sales_target_adj when they are less than 1
        /// away, e.g. adj 5000.00 turns 4999.40 into 5000.00 but leaves 4998.90 as it is; the adj
        /// value itself never changes.
        /// </summary>
        public void normalizeTargetTotalsPrecisionDeviation()
        {
            if (Math.Abs(this.total_sales_target_init - this.total_sales_target_adj) < 1.00M)
            {
                this.total_sales_target_init = this.total_sales_target_adj;
            }
            if (Math.Abs(this.total_sales_target - this.total_sales_target_adj) < 1.00M)
            {
                this.total_sales_target = this.total_sales_target_adj;
            }
        }
        /// <summary>
        /// Compares the target with init plus the limit percent and subtracts one step only when
        /// the excess is larger than the step.
        /// </summary>
        public decimal ApplyTargetThreshold(decimal target, decimal target_init, decimal incr_pct_limit, decimal incr_step)
        {
            var threshold = CalculateTargetThreshold(target_init, incr_pct_limit);
            if ((target - threshold) > incr_step) { target = target - incr_step; }
            return target;
        }

        /// <summary>
        /// True while the target is below init × (1 + limit / 100), e.g. init 2000 and limit 5:
        /// 2099.99 gives true and 2100 gives false.
        /// </summary>
        public bool SetAllowIncrement(decimal target, decimal target_init, decimal incr_pct_limit)
        {
            var threshold = CalculateTargetThreshold(target_init, incr_pct_limit);

            if (target < target_init + (target_init / 100M * incr_pct_limit)) { return true; }

            return false;
        }

        /// <summary>
        /// Replaces the time that can_submit reads; LoadSettings and initFromDbTargetList also set
        /// it.
        /// </summary>
        public void SetSeedTime(DateTime tt)
        {
            this.seedTime = tt;
        }
        /// <summary>
        /// Initial target raised by the limit percent, e.g. 1000 with 10 gives 1100; a negative
        /// initial target gives a threshold below it.
        /// </summary>
        public decimal CalculateTargetThreshold(decimal target_init, decimal incr_pct_limit)
        {
            return target_init + (target_init / 100M * incr_pct_limit);
        }

        /// <summary>
        /// Apply Settings
        /// </summary>
        /// <param name="storeSettings"></param>
        public void LoadSettings(CompanyStoresSettings storeSettings)
        {
            // With null settings the field defaults remain, submit_until stays zero and seedTime
            // is left unchanged.
            if (storeSettings == null) { return; }

            // Replaces the default workhour cost used by the cost and productivity KPIs.
            this.workhour_cost = storeSettings.workhourCost;

            this.submit_until = storeSettings.submitTimeLimit;
            // Seeds the submit check with the current clock; the constructor later overwrites this
            // with the preview hour.
            SetSeedTime(DateTime.Now);

            // Per-category limit percents read by SetAllowIncrement and CalculateTargetThreshold.
            this.incr_limit_pct_mda = storeSettings.mdaThreshold;
            this.incr_limit_pct_ac = storeSettings.acThreshold;
            this.incr_limit_pct_sda = storeSettings.sdaThreshold;
            this.incr_limit_pct_bg = storeSettings.bgThreshold;
            this.incr_limit_pct_com = storeSettings.comThreshold;
            this.incr_limit_pct_tel = storeSettings.telThreshold;
            this.incr_limit_pct_rest = storeSettings.restThreshold;

            // Per-category steps replace the defaults of 100 set in the constructor.
            this.incr_step_mda = storeSettings.mdaStep;
            this.incr_step_ac = storeSettings.acStep;
            this.incr_step_sda = storeSettings.sdaStep;
            this.incr_step_bg = storeSettings.bgStep;
            this.incr_step_com = storeSettings.comStep;
            this.incr_step_tel = storeSettings.telStep;
            this.incr_step_rest = storeSettings.restStep;
        }
    }
}
