/*
 * Defines a per-person record for a SPIF header, with a lock flag and a reward type and value,
 * mapped to spif_salesman_details. It also defines an export row type mapped from
 * spif_salesman_details_excel_report. That export type plays two roles. Its EntityMap names the
 * source columns to read. Its ExcelReportColumn attributes give the spreadsheet headings and the
 * column order, positions 0 to 5.
 */
using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities.Reporting;
using System;
using System.Linq;

namespace SELMELIN.POCOs.Spif
{
    public class SPIFSalesmanDetail
    {
        public int spif_salesman_details_id { get; set; }
        public int person_id { get; set; }
        public bool spif_is_locked { get; set; }
        public int spif_header_id { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_date { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public int reward_type { get; set; }
        /// <summary>
        /// The reward value is held as a string, while reward_type is an int. In the export row
        /// both are strings.
        /// </summary>
        public string reward_value { get; set; }

    }

    public class SpifSalesmanDetailMap : Binarytree.Data.Mapping.EntityMap<SPIFSalesmanDetail>
    {
        public SpifSalesmanDetailMap()
        {
            EntityName = "spif_salesman_details";
            Map(f => f.spif_salesman_details_id).Column("spif_salesman_details_id").Key().ReadOnly().OrderBy();
            Map(f => f.person_id).Column("person_id");
            Map(f => f.spif_is_locked).Column("spif_is_locked");
            Map(f => f.spif_header_id).Column("spif_header_id");
            Map(f => f.reward_type).Column("reward_type");
            Map(f => f.reward_value).Column("reward_value");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_date).Column("last_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_user).Column("last_user");

            AutoMap();
        }
    }

    /// <summary>
    /// Row shape for the spreadsheet export. The property names match the columns listed in
    /// SPIFSalesmanDetailExcelMap below.
    /// </summary>
    public class SPIFSalesmanDetailExcel
    {
        [ExcelReportColumn(columnName = "SPIF ID", position = 0)]
        public int spif_id { get; set; }

        [ExcelReportColumn(columnName = "Employee Code", position = 1)]
        public string employee_code { get; set; }

        [ExcelReportColumn(columnName = "Employee Full Name", position = 2)]
        public string employee_name { get; set; }

        [ExcelReportColumn(columnName = "Reward Type", position = 3)]
        public string reward_type { get; set; }

        [ExcelReportColumn(columnName = "Reward", position = 4)]
        public string reward_value { get; set; }

        /// <summary>
        /// The heading text is exactly "last Update", with a lower-case l, and it appears that way
        /// in the sheet.
        /// </summary>
        [ExcelReportColumn(columnName = "last Update", position = 5)]
        public DateTime last_update { get; set; }
    }

    /// <summary>
    /// This is the only map in these files with no Key() call; no property is marked as the key.
    /// </summary>
    public class SPIFSalesmanDetailExcelMap : Binarytree.Data.Mapping.EntityMap<SPIFSalesmanDetailExcel>
    {
        public SPIFSalesmanDetailExcelMap()
        {
            EntityName = "spif_salesman_details_excel_report";
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.employee_code).Column("employee_code");
            Map(f => f.employee_name).Column("employee_name");
            Map(f => f.reward_type).Column("reward_type");
            Map(f => f.reward_value).Column("reward_value");
            Map(f => f.last_update).Column("last_update");

            AutoMap();
        }
    }
}
