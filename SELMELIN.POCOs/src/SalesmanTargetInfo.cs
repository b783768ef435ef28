/*
 * Holds one salesman's sales, per-hour and margin figures in two scopes, the plain fields and the
 * _all fields, with read-only strings that format each pair as "actual/target".
 * SalesmanTargetInfoKo pairs the class with the KoObject base and adds a Knockout script through
 * Extends. That script lets a user edit the sales target in the browser. The adjusted per-hour,
 * margin and trend figures are then recomputed from the edited value, while the server-side fields
 * keep their own values.
 */
using SELMELIN.POCOs.Knockout;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.POCOs
{
	public class SalesmanTargetInfo
	{
		public int person_id { get; set; }
		public string salesman_category { get; set; }
		public string employee_code { get; set; }
		public string person_category { get; set; }

		public string username { get; set; }
		public string first_name { get; set; }
		public string last_name { get; set; }
		public String person_description
		{
			get
			{
				// A null first or last name becomes empty, leaving a stray space in the result.
				return $"{first_name} {last_name}";
			}
		}
		public decimal total_sales_target { get; set; }
		public decimal total_sales_actual { get; set; }
		public decimal total_sales_target_all { get; set; }
		public decimal total_sales_actual_all { get; set; }

		/// <summary>
		/// Math.Round on decimal rounds halves to even, so 12.5 shows as 12 and 13.5 as 14.
		/// </summary>
		public String sales { get { return $"{Math.Round(total_sales_actual)}/{Math.Round(total_sales_target)}"; } }
		public String sales_all { get { return $"{Math.Round(total_sales_actual_all)}/{Math.Round(total_sales_target_all)}"; } }

		public decimal sales_perhour_target { get; set; }
		public decimal sales_perhour_actual { get; set; }
		public decimal sales_perhour_target_all { get; set; }
		public decimal sales_perhour_actual_all { get; set; }

		public String sales_perhour { get { return $"{Math.Round(sales_perhour_actual)}/{Math.Round(sales_perhour_target)}"; } }
		public String sales_perhour_all { get { return $"{Math.Round(sales_perhour_actual_all)}/{Math.Round(sales_perhour_target_all)}"; } }

		public decimal total_margin_target { get; set; }
		public decimal total_margin_actual { get; set; }
		public decimal total_margin_target_all { get; set; }
		public decimal total_margin_actual_all { get; set; }

		public String margin { get { return $"{Math.Round(total_margin_actual)}/{Math.Round(total_margin_target)}"; } }
		public String margin_all { get { return $"{Math.Round(total_margin_actual_all)}/{Math.Round(total_margin_target_all)}"; } }

		public int workhours { get; set; }
		public int workhours_all { get; set; }

		public int view_status { get; set; }
	}

	public class SalesmanTargetInfoKo : KoObject<SalesmanTargetInfo>
	{
		/// <summary>
		/// In the script, original_total_sales_target and modified_target start equal, as a
		/// whole-number string when the target is truthy, or unchanged when it is 0 or null.
		/// modified_target is the value the user edits, and every pureComputed reads it.
		/// adjusted_sales_perhour_target divides it by workhours, so 1200 over 8 hours gives 150,
		/// and its trend is measured against sales_perhour_target.
		/// </summary>
		public SalesmanTargetInfoKo()
		{
			ObjectName = "SalesmanTargetInfo";
			// adjusted_target_difference is original minus modified, while the trend is modified
			// minus original. Raising 1000 to 1200 gives a difference of -200 and a trend
			// described as "+ 200". A trend of 0 is described as "- 0". original_margin_pct is a
			// plain number taken once from the starting target and is not observable, so the
			// margin scales with edits. With a margin target of 300 on 1000 the ratio is 0.3, and
			// 1200 then gives 360 and "+ 60".
			Extends = @"
                self.original_total_sales_target = self.total_sales_target()? ko.observable(self.total_sales_target().toFixed(0)) : ko.observable(self.total_sales_target());	
                self.modified_by_user = ko.observable(false);
                self.modified_target = self.total_sales_target()? ko.observable(self.total_sales_target().toFixed(0)) : ko.observable(self.total_sales_target());
                self.modifying_target = ko.observable(false);
				self.show_modify_controls = ko.observable(false);
				self.adjusted_target_difference = ko.pureComputed(function(){
					return Number(self.original_total_sales_target()) - Number(self.modified_target());
				});

				self.adjusted_target_description = ko.pureComputed(function(){
					return (Number(self.total_sales_actual()).toFixed(0)+'/'+Number(self.modified_target()).toFixed(0));
				});

				self.adjusted_target_difference_trend = ko.pureComputed(function(){
					return (self.modified_target() - self.original_total_sales_target()).toFixed(0);
				});

				self.adjusted_target_difference_trend_description = ko.pureComputed(function(){
					var val = self.adjusted_target_difference_trend();
					return val > 0 ? '+ '+ Math.abs(val) : '- '+ Math.abs(val);
				});

				self.adjusted_sales_perhour_target = ko.pureComputed(function(){
					return self.modified_target()/self.workhours();
				});

				self.adjusted_sales_perhour_target_description = ko.pureComputed(function(){
					return self.sales_perhour_actual().toFixed(0)+'/'+self.adjusted_sales_perhour_target().toFixed(0);
				});

				self.adjusted_sales_perhour_target_trend = ko.pureComputed(function(){
					return (self.adjusted_sales_perhour_target() - self.sales_perhour_target()).toFixed(0);
				});

				self.adjusted_sales_perhour_target_trend_description = ko.pureComputed(function(){
					var val = self.adjusted_sales_perhour_target_trend();
					return val > 0 ? '+ '+ Math.abs(val) : '- '+ Math.abs(val);
				});

				self.original_margin_pct = (self.total_margin_target()/self.modified_target());

				self.adjusted_margin_description = ko.pureComputed(function(){
					return (Number(self.total_margin_actual()).toFixed(0)+'/'+Number(self.modified_target()*self.original_margin_pct).toFixed(0));
				});

				self.adjusted_margin_trend = ko.pureComputed(function(){
					return (Number(self.modified_target()*self.original_margin_pct) - Number(self.total_margin_target())).toFixed(0);
				});

				self.adjusted_margin_trend_description = ko.pureComputed(function(){
					var val = self.adjusted_margin_trend();
					return val > 0 ? '+ '+ Math.abs(val) : '- '+ Math.abs(val);
				});
			";
			AutoMap();
		}
	}
}
