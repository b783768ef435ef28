/*
 * Display and export row for a reward item. It carries the stored fields plus text descriptions of
 * the create and last users and two extra figures, allowed quantity and points needed. Reporting
 * attributes lay out nine columns, from Code at 0 to Last Update at 8, and hide the ids, the
 * company and State.
 */
using AutoMapper;
using BTInfra.Data;
using SELMELIN.Utilities.Reporting;
using System;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyRewardItemView : IObjectWithState
    {
        [ExcelReportIgnore]
        public int reward_item_id { get; set; }
        /// <summary>
        /// allowed_quantity and points_needed carry neither reporting attribute, unlike every other
        /// member.
        /// </summary>
        public int allowed_quantity { get; set; }
        public decimal points_needed { get; set; }
        [ExcelReportColumn(columnName = "Code", position = 0)]
        public string code { get; set; }
        [ExcelReportColumn(columnName = "Title", position = 1)]
        public string title { get; set; }
        [ExcelReportColumn(columnName = "Description", position = 2)]
        public string description { get; set; }
        [ExcelReportColumn(columnName = "Points Cost", position = 3)]
        public decimal points_cost { get; set; }
        [ExcelReportColumn(columnName = "Stock Amount", position = 4)]
        public int stock_ammount { get; set; }
        [ExcelReportIgnore]
        public int create_user { get; set; }
        /// <summary>
        /// Text form of create_user, set by whoever builds the view; nothing in this class derives
        /// it from the int. last_user_description works the same way.
        /// </summary>
        [ExcelReportColumn(columnName = "Create User", position = 5)]
        public string create_user_description { get; set; }
        [ExcelReportColumn(columnName = "Create Date", position = 6)]
        public DateTime create_date { get; set; }
        [ExcelReportIgnore]
        public int last_user { get; set; }
        [ExcelReportColumn(columnName = "Last User", position = 7)]
        public string last_user_description { get; set; }
        [ExcelReportColumn(columnName = "Last Update", position = 8)]
        public DateTime last_update { get; set; }
        [ExcelReportIgnore]
        public int company_id { get; set; }

        #region IObjectWithState
        /// <summary>
        /// State is hidden from both AutoMapper and the report.
        /// </summary>
        [IgnoreMap]
        [ExcelReportIgnore]
        public State State
        {
            get;
            set;
        }
        #endregion

    }
}
