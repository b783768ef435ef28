/*
 * Flattens a loyalty account into one spreadsheet row. Each property carries an ExcelReportColumn
 * with its header text and a position from 0 to 14, so the export has fifteen columns in that
 * order. The copy constructor fills every column from a LoyaltyUserAccountInfo, and the
 * parameterless one leaves all of them null except balance, which is 0.
 */
using System;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyUserAccountInfoExport
    {
        /// <summary>
        /// Positions run 0 to 14 without gaps; a new column needs the next free position or the
        /// others shifted.
        /// </summary>
        [ExcelReportColumn(columnName = "Loyalty ID", position = 0)]
        public String loyalty_id { get; set; }
        [ExcelReportColumn(columnName = "Company", position = 1)]
        public String company { get; set; }
        [ExcelReportColumn(columnName = "Contact Number", position = 2)]
        public String contact_number { get; set; }
        [ExcelReportColumn(columnName = "Last Name", position = 3)]
        public String last_name { get; set; }
        [ExcelReportColumn(columnName = "First Name", position = 4)]
        public String first_name { get; set; }
        [ExcelReportColumn(columnName = "Current Balance", position = 5)]
        public decimal balance { get; set; }
        [ExcelReportColumn(columnName = "TIN", position = 6)]
        public String tin { get; set; }
        [ExcelReportColumn(columnName = "Tax Authority", position = 7)]
        public String tax_auth { get; set; }
        [ExcelReportColumn(columnName = "Proffesion", position = 8)]
        public String profession { get; set; }
        [ExcelReportColumn(columnName = "City", position = 9)]
        public String addr_city { get; set; }
        [ExcelReportColumn(columnName = "Postal Code", position = 10)]
        public String addr_postal_code { get; set; }
        [ExcelReportColumn(columnName = "Road Name", position = 11)]
        public String addr_road_name { get; set; }
        [ExcelReportColumn(columnName = "Road Number", position = 12)]
        public String addr_road_number { get; set; }
        [ExcelReportColumn(columnName = "Manager", position = 13)]
        public String contact_manager { get; set; }
        [ExcelReportColumn(columnName = "Email", position = 14)]
        public String contact_email { get; set; }

        public LoyaltyUserAccountInfoExport()
        {

        }

        /// <summary>
        /// Copies field by field; a null data argument throws NullReferenceException on the first
        /// assignment.
        /// </summary>
        public LoyaltyUserAccountInfoExport(LoyaltyUserAccountInfo data)
        {
            loyalty_id = data.loyalty_id;
            // The only column whose source field has a different name: company comes from
            // company_title.
            company = data.company_title;
            contact_number = data.contact_number;
            last_name = data.last_name;
            first_name = data.first_name;
            // Balance stays a decimal, so the value is exported without conversion to text here.
            balance = data.balance;
            tin = data.tin;
            tax_auth = data.tax_auth;
            profession = data.profession;
            addr_city = data.addr_city;
            addr_postal_code = data.addr_postal_code;
            addr_road_name = data.addr_road_name;
            addr_road_number = data.addr_road_number;
            contact_manager = data.contact_manager;
            contact_email = data.contact_email;            
        }
    }
}
