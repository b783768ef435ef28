/*
 * Flat row for an Excel export of price-list lines: each property carries a header text and a
 * position, which gives the column order Item, Reward Type, value, Date from.
 */
using System;
using System.Linq;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs.MyWallet.PriceList
{
    public class PriceListDetailExcel
    {
        [ExcelReportColumn(columnName = "Item", position = 1)]
        public string itemname { get; set; }
        [ExcelReportColumn(columnName = "Reward Type", position = 2)]
        public string title { get; set; }
        [ExcelReportColumn(columnName = "value", position = 3)]
        public decimal price_list_value { get; set; }
        [ExcelReportColumn(columnName = "Date from", position = 4)]
        public DateTime date_from { get; set; }
    }      
}
