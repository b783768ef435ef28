/*
 * Report-ready copy of a LoyaltyAttributionHistory row. The copy constructor takes every stored
 * field, and two read-only computed properties turn the resolved flag and the numeric status into
 * text. Reporting attributes give each shown column a header and a position, and hide the raw id,
 * flag, status and company.
 */
using AutoMapper;
using SELMELIN.Utilities.Reporting;
using System;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyAttributionHistoryExport
    {
        [ExcelReportIgnore]
        public int attribution_id { get; set; }
        [ExcelReportColumn(columnName = "Loyalty ID", position = 0)]
        public string loyalty_id { get; set; }
        [ExcelReportColumn(columnName = "Α.Φ.Μ", position = 1)]
        public string tin { get; set; }
        [ExcelReportColumn(columnName = "Α.Παραστατικού", position = 2)]
        public string invoice_serial { get; set; }        
        [ExcelReportColumn(columnName = "Points", position = 3)]
        public decimal points { get; set; }
        [ExcelReportColumn(columnName = "Issued By", position = 4)]
        public string issued_by { get; set; }
        [ExcelReportColumn(columnName = "Issued On", position = 5)]
        public DateTime issued_on { get; set; }
        [ExcelReportIgnore]
        public bool attribution_resolved { get; set; }
        /// <summary>
        /// Derived only from attribution_resolved: true gives "Finalised" and false gives
        /// "Pending". It has no setter, so the constructors never assign it.
        /// </summary>
        [ExcelReportColumn(columnName = "Status", position = 7)]
        public string attribution_resolved_description { get { return attribution_resolved == true ? "Finalised" : "Pending"; } }
        [ExcelReportIgnore]
        public int attribution_status { get; set; }
        /// <summary>
        /// Position 6 places this column before Status (position 7), even though it is declared
        /// after it.
        /// </summary>
        [ExcelReportColumn(columnName = "State", position = 6)]
        public string attribution_status_description
        {
            get {
                // Only the codes 0, 200 and 100 have labels. Any other code, for example 50,
                // yields an empty string.
                if (attribution_status == 0)
                {
                    return "Σε Αναμονή";
                }
                else if (attribution_status == 200)
                {
                    return "Αποδεκτό";
                }
                else if (attribution_status == 100)
                {
                    return "Ακυρωμένο";
                }
                else
                {
                    return "";
                }
            }
        }

        [ExcelReportIgnore]
        public int company_id { get; set; }
        #region Constructors
        /// <summary>
        /// Leaves every member at its default, so attribution_status 0 reads as the first Greek
        /// label and the resolved text reads "Pending".
        /// </summary>
        public LoyaltyAttributionHistoryExport()
        {

        }

        /// <summary>
        /// Copies all ten stored fields one by one. The two description properties need no copy
        /// because they compute from attribution_resolved and attribution_status. A null data
        /// throws NullReferenceException on the first assignment.
        /// </summary>
        public LoyaltyAttributionHistoryExport(LoyaltyAttributionHistory data)
        {
            attribution_id = data.attribution_id;
            loyalty_id = data.loyalty_id;
            tin = data.tin;
            invoice_serial = data.invoice_serial;
            points = data.points;
            issued_by = data.issued_by;
            issued_on = data.issued_on;
            attribution_resolved = data.attribution_resolved;
            attribution_status = data.attribution_status;
            company_id = data.company_id;
        }
        #endregion
    }
}
