/*
 * Page model for the flight plan screen. It extends BasePageConfig with display flags, filter
 * dates held as strings, the FlightPlanModel payload, four dropdown option lists and the current
 * store id.
 */
using System;
using System.Collections.Generic;
using SELMELIN.POCOs;


namespace SELMELIN.POCOs
{
    public class FlightPlanVM : BasePageConfig
    {
        public bool onPremiseValue { get; set; }
        public Boolean ManageAreaTasks { get; set; }
        public Boolean StandAloneActionDetails { get; set; }
        /// <summary>
        /// Unlike the DateTime filter fields of FlightPlanViewModel, these filter dates are
        /// strings.
        /// </summary>
        public string filter_start_date { get; set; }
        public string filter_end_date { get; set; }
        public FlightPlanModel fpData { get; set; }
        public List<Generic_DropdownList> departmentOpts { get; set; }
        public List<Generic_DropdownList> categoriesOpts { get; set; }
        public List<Generic_DropdownList> ActionStatusTargetOpts { get; set; }
        public List<Generic_DropdownList> storesOpts { get; set; }
        public int current_store { get; set; }
    }
}
