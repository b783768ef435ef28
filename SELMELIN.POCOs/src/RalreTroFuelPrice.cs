/*
 * Defines one row of the fuel price Excel export. Each attribute gives the column header and its
 * zero-based position, from Date at 0 to Delivery Mode at 5.
 */
using SELMELIN.Utilities.Reporting;
using System;

namespace SELMELIN.POCOs
{
    public class RalreTroFuelPrice
    {
        [ExcelReportColumn(columnName = "Date", position = 0)]
        public DateTime entry_date { get; set; }

        [ExcelReportColumn(columnName = "Fuel Type", position = 1)]
        public string fuel_type { get; set; }

        [ExcelReportColumn(columnName = "$/KG", position = 2)]
        public decimal result_dollars { get; set; }

        /// <summary>
        /// The $/KG and €/KG columns are filled from rule_result_dollar and rule_result_euro by
        /// RalreTroFuelPriceMap.
        /// </summary>
        [ExcelReportColumn(columnName = "€/KG", position = 3)]
        public decimal result_euro { get; set; }

        [ExcelReportColumn(columnName = "Port Description", position = 4)]
        public string port_description { get; set; }

        /// <summary>
        /// The header says Delivery Mode, but the value comes from the oiler_description column.
        /// </summary>
        [ExcelReportColumn(columnName = "Delivery Mode", position = 5)]
        public string oiler_description { get; set; }

    }
}
