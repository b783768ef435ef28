/*
 * Defines one voucher line row for spreadsheet export. The row holds document numbers, the line
 * number, customer, employee, store and item codes, net sales, quantity and margin. It also holds
 * a cancellation flag, exclusion details, the salesman description and the reward. The
 * ExcelReportColumn positions run from 0 to 14 and set the column order under the given headings.
 */
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs.Spif
{
    public class SPIFVoucher
    {

        [ExcelReportColumn(columnName = "SPIF ID", position = 0)]
        public int spif_id { get; set; }
        [ExcelReportColumn(columnName = "Initial Doc Number", position = 1)]
        public string initial_doc_num { get; set; }
        [ExcelReportColumn(columnName = "Doc Number", position = 2)]
        public string doc_num { get; set; }
        [ExcelReportColumn(columnName = "Line Number", position = 3)]
        public int line_number { get; set; }
        [ExcelReportColumn(columnName = "Customer Code", position = 4)]
        public string customer_code { get; set; }
        [ExcelReportColumn(columnName = "Employee Code", position = 5)]
        public string employee_code { get; set; }
        [ExcelReportColumn(columnName = "Store Code", position = 6)]
        public string store_code { get; set; }
        [ExcelReportColumn(columnName = "Item Code", position = 7)]
        public string item_code { get; set; }
        [ExcelReportColumn(columnName = "Net Sales", position = 8)]
        public decimal net_sales { get; set; }
        [ExcelReportColumn(columnName = "Quantity", position = 9)]
        public decimal quantity { get; set; }
        [ExcelReportColumn(columnName = "Total Margin Stores", position = 10)]
        public decimal total_margin_stores { get; set; }
        /// <summary>
        /// The flag is exported as an int, not as yes or no text.
        /// </summary>
        [ExcelReportColumn(columnName = "Cancelled Flag", position = 11)]
        public int cancelled_flag { get; set; }
        /// <summary>
        /// The property is named exclusion_reason, but its sheet heading reads Exclusion Status.
        /// </summary>
        [ExcelReportColumn(columnName = "Exclusion Status", position = 12)]
        public string exclusion_reason { get; set; }
        [ExcelReportColumn(columnName = "Salesman Description", position = 13)]
        public string salesman_description { get; set; }
        [ExcelReportColumn(columnName = "Reward", position = 14)]
        public decimal reward_value { get; set; }

        /// <summary>
        /// base() only calls object's constructor, so this behaves like a plain default
        /// constructor.
        /// </summary>
        public SPIFVoucher()
            : base()
        {
        }
    }
}
