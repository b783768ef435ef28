/*
 * Data holder for one entry of a master list, linked to its header through master_list_id and
 * scoped by company_id. Only code, title, description and comments carry no ExcelReportIgnore
 * mark, so those are the fields left for an Excel report built from this class.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
	/// <summary>
	/// Master List Item
	/// </summary>
	public class MasterListItem {
        [ExcelReportIgnore]
		public int id { get; set; }

        [ExcelReportIgnore]
		public int master_list_id { get; set; }
        
        /// <summary>
        /// code is the first of the four unmarked text fields of an entry.
        /// </summary>
        public string code { get; set; }

        public string title { get; set; }

        public string description { get; set; }

        public string comments { get; set; }

        [ExcelReportIgnore]
        public bool is_deleted { get; set; }

        [ExcelReportIgnore]
        public DateTime create_date { get; set; }

        [ExcelReportIgnore]
		public int create_user { get; set; }

        [ExcelReportIgnore]
        public DateTime last_update { get; set; }

        [ExcelReportIgnore]
		public int last_user { get; set; }

        [ExcelReportIgnore]
		public int company_id { get; set; }

        [ExcelReportIgnore]
        public bool is_used { get; set; }

        /// <summary>
        /// param1 to param5 are free string slots whose meaning is not fixed anywhere in this
        /// class.
        /// </summary>
        [ExcelReportIgnore]
        public string param1 { get; set; }

        [ExcelReportIgnore]
        public string param2 { get; set; }

        [ExcelReportIgnore]
        public string param3 { get; set; }

        [ExcelReportIgnore]
        public string param4 { get; set; }

        [ExcelReportIgnore]
        public string param5 { get; set; }
	}
}
