/*
 * The classes in this document are to be used as javascript-client-side objects.
 * 
 * 
 */

using System;
using System.Linq;
using SELMELIN.Utilities.Reporting;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    /* KO objects are used for rendering purposes by KnockOut Engine.
     * Two decorations per object are used for rendering purposes:
     * function type AND function name.
     * 
     * Types include:
     * - read only
     * - textbox
     * - dropdown
     * - checkbox
     * - datetimepicker
     * 
     * Autocompletion of attributes can be done by using auto-complete SPs
     * Optional attributes are:
     * - translate
     * - tooltip
     * - action
     * - autocompletestaticsp
     * - 
     * 
     * this.your_field.visible()==false means hidden completely on the page (e.g. user-specific rendering)
     * this.your_field.editable == false means read only (e.g. when populated from an auto complete, or in editmode)
     * 
     * 
     * */

    public class RalreTroSalesBudget : IObjectWithState
    {
        #region route stuff
        /// <summary>
        /// The key is excluded from the export so the sheet starts with PL Group at position 0.
        /// </summary>
        [Key]
        [ExcelReportIgnore]
        public int id { get; set; }
        [ExcelReportColumn(columnName = "PL Group", position = 0)]
        public string pl_group { get; set; }
        [ExcelReportColumn(columnName = "Route Group", position = 1)]
        public string routegroup { get; set; }
        [ExcelReportColumn(columnName = "Version", position = 2)]
        public string version { get; set; }
        [ExcelReportColumn(columnName = "Date", position = 3)]
        public DateTime date { get; set; }
        [ExcelReportColumn(columnName = "Vessel", position = 4)]
        public string vessel { get; set; }
        /// <summary>
        /// Only the vessel name is exported. The numeric vesselID stays internal.
        /// </summary>
        [ExcelReportIgnore]
        public int vesselID { get; set; }
        /// <summary>
        /// The property is named passengerType, but the sheet header reads "Ticket Type".
        /// </summary>
        [ExcelReportColumn(columnName = "Ticket Type", position = 5)]
        public string passengerType { get; set; }
        [ExcelReportColumn(columnName = "Quantity", position = 6)]
        public int budget_quantity { get; set; }
        [ExcelReportColumn(columnName = "Value", position = 7)]
        public decimal budget_value { get; set; }
        [ExcelReportColumn(columnName = "Routes", position = 8)]
        public int budget_routes { get; set; }
        [ExcelReportColumn(columnName = "Miles", position = 9)]
        public decimal budget_miles { get; set; }
        /// <summary>
        /// is_default and State are kept out of the sheet. State is set per row for the data
        /// controller only.
        /// </summary>
        [ExcelReportIgnore]
        public bool is_default { get; set; }
        //for DataController-level use only
        [ExcelReportIgnore]
        public State State
        {
            get;
            set;
        }
        #endregion
    }
}
