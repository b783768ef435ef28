/*
 * Carries the data for an area flight plan page: a flight plan view model, dropdown options for
 * stores, departments and categories, and an on-premise flag.
 */
using SELMELIN.POCOs;
using System.Collections.Generic;

namespace SELMELIN.Data.Data_POCOS.MyTasks
{
    public class MyTasksAreaFlightPlanVM : BasePageConfig
    {
        public FlightPlanViewModel Fpvm { get; set; }
        public List<Generic_DropdownList> Stores { get; set; }
        public List<Generic_DropdownList> DepartmentsOptionsArray { get; set; }
        public List<Generic_DropdownList> CategoriesOptionsArray { get; set; }
        public bool OnPremiseValue { get; set; }
    }
}
