/*
 * Turns per-hour salesman target rows and actual rows into one day's totals, per-hour averages,
 * achievement levels, badges and store-hour progress. The parameterless constructor leaves every
 * value at its default, so fields mean something only after initFromDbTargetList has run, either
 * directly or through the list constructor. SalesmanTargetKo pairs the class with the KoObject
 * base under a fixed object name.
 */
using SELMELIN.POCOs.Knockout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.POCOs
{
	public class SalesmanTarget
	{
		public SalesmanTarget()
		{
		}

		public SalesmanTarget(List<DbStoreTarget> tgtList, List<DbSalesmanTarget> salesmanTgtList, List<DbSalesmanActual> salesmanActList, TimeSpan previewTargetTime, string hint)
		{
			initFromDbTargetList(tgtList, salesmanTgtList, salesmanActList, previewTargetTime, hint);
		}
		public DateTime last_update { get; set; }
		public string daily_hint { get; set; }
		public decimal total_sales_target { get; set; }
		public decimal total_sales_target_init { get; set; }
		/// <summary>
		/// Both values are rounded to one decimal before comparing, so 100.04 against 100.01 gives
		/// 100.0 twice and reports no change.
		/// </summary>
		public bool total_sales_target_changed { get { return Math.Round(total_sales_target, 1, MidpointRounding.AwayFromZero) != Math.Round(total_sales_target_init, 1, MidpointRounding.AwayFromZero); } }
		public decimal total_sales_actual { get; set; }

		public decimal sales_perhour_target { get; set; }
		public decimal sales_perhour_target_init { get; set; }
		public bool sales_perhour_target_changed { get { return Math.Round(sales_perhour_target, 1, MidpointRounding.AwayFromZero) != Math.Round(sales_perhour_target_init, 1, MidpointRounding.AwayFromZero); } }
		public decimal sales_perhour_actual { get; set; }
		public int sales_perhour_indic { get; set; }	// 1: up, 0: no diff, -1: down
		public decimal total_margin_target { get; set; }
		public decimal total_margin_target_init { get; set; }
		public bool total_margin_target_changed { get { return Math.Round(total_margin_target, 1, MidpointRounding.AwayFromZero) != Math.Round(total_margin_target_init, 1, MidpointRounding.AwayFromZero); } }
		public decimal total_margin_actual { get; set; }
		public string performance_quote { get; set; }
		public int salesAchievement { get; set; }
		public int salesPerHourAchievement { get; set; }
		public int marginAchievement { get; set; }
		public int salesBadge { get; set; }
		public int marginBadge { get; set; }
		public int store_oper_hours_total { get; set; }
		public int store_oper_hours_passed { get; set; }
		public int store_oper_hours_passed_pct
		{
			get
			{
				// Integer percentage of store hours elapsed, or 0 when no total is known; for
				// example 3 of 8 hours gives 37.5, which rounds to 38.
				return store_oper_hours_total != 0 ? (int)Math.Round(((decimal)store_oper_hours_passed / store_oper_hours_total) * 100) : 0;
			}
		}
		public int workhours_total { get; set; }

		public void initFromDbTargetList(List<DbStoreTarget> tgtList, List<DbSalesmanTarget> salesmanTgtList, List<DbSalesmanActual> salesmanActList, TimeSpan previewTargetTime, string hint)
		{
			// Each target row counts as one hour, and this count divides the totals below to give
			// per-hour values; with no rows, every per-hour value is 0.
			workhours_total = salesmanTgtList.Count();

			daily_hint = hint;
			performance_quote = "Welcome";

			// The _wif budget sums feed the current targets and the _adj sums feed the _init
			// baselines, which the _changed properties compare against.
			total_sales_target = salesmanTgtList.Sum(st => st.budget_value_wif);
			total_sales_target_init = salesmanTgtList.Sum(st => st.budget_value_adj);
			total_sales_actual = salesmanActList.Sum(st => st.actual_value);
			sales_perhour_target = workhours_total == 0 ? 0 : (total_sales_target / workhours_total);
			sales_perhour_target_init = workhours_total == 0 ? 0 : (total_sales_target_init / workhours_total);
			sales_perhour_actual = workhours_total == 0 ? 0 : (total_sales_actual / workhours_total);

			total_margin_target = salesmanTgtList.Sum(st => st.budget_margin_wif);
			total_margin_target_init = salesmanTgtList.Sum(st => st.budget_margin_adj);
			total_margin_actual = salesmanActList.Sum(st => st.actual_margin);

			// Level is the achieved percentage in 20-point steps plus one: actual 130 against
			// target 200 is 65%, 3.25, truncated to 3, then 4. Reaching 100% gives 6.
			salesAchievement = total_sales_target == 0 ? 0 : ((int)Math.Truncate(((total_sales_actual / (total_sales_target)) * 100) / 20) + 1);
			salesPerHourAchievement = sales_perhour_target == 0 ? 0 : ((int)Math.Truncate(((sales_perhour_actual / sales_perhour_target) * 100) / 20) + 1);
			marginAchievement = total_margin_target == 0 ? 0 : ((int)Math.Truncate(((total_margin_actual / (total_margin_target)) * 100) / 20) + 1);

			// A level above 5 means at least 100% was reached, so it is capped at 5 and earns
			// badge 1; anything less gets -1.
			if (salesAchievement > 5)
			{
				salesAchievement = 5;
				salesBadge = 1;
			}
			else
			{
				salesBadge = -1;
			}

			if (marginAchievement > 5)
			{
				marginAchievement = 5;
				marginBadge = 1;
			}
			else
			{
				marginBadge = -1;
			}

			// Store hours come from the first store target row only, or 0 when the list is empty.
			store_oper_hours_total = tgtList.Select(t => t.store_operation_hours).FirstOrDefault();
			// Elapsed hours are the distinct transaction times at or before previewTargetTime, so
			// duplicate rows for one hour count once.
			store_oper_hours_passed = salesmanTgtList.Where(st => st.trntime <= previewTargetTime).Select(st => st.trntime).Distinct().Count();

			// Stays 0 only when actual and target per hour are exactly equal.
			sales_perhour_indic = 0;
			if (sales_perhour_actual < sales_perhour_target)
			{
				sales_perhour_indic = -1;
			}
			if (sales_perhour_actual > sales_perhour_target)
			{
				sales_perhour_indic = 1;
			}

			// Starts from the first store target's create date, or the default DateTime when that
			// list is empty; rebuilding from Ticks yields an Unspecified Kind.
			DateTime last_trn = new DateTime(tgtList.Select(t => t.create_date).FirstOrDefault().Ticks);
			if (salesmanActList.Count > 0)
			{
				last_trn = new DateTime(salesmanActList.Max(d => d.create_date).Ticks);
			}
			// last_update is the later of the store target date and the newest actual row date.
			DateTime last_tgt = new DateTime(Math.Max(tgtList.Select(t => t.create_date).FirstOrDefault().Ticks, last_trn.Ticks));
			last_update = last_tgt;
		}
	}

	public class SalesmanTargetKo : KoObject<SalesmanTarget>
	{
		public SalesmanTargetKo()
		{
			ObjectName = "SalesmanTarget";
			AutoMap();
		}
	}
}
