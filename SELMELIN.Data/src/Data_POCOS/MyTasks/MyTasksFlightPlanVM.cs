/*
 * Has the same fields as the area flight plan model plus Gantt chart data, with dropdowns for
 * stores, departments and categories and an on-premise flag.
 */
using SELMELIN.POCOs;
using System.Collections.Generic;

namespace SELMELIN.Data.Data_POCOS.MyTasks
{
    public class MyTasksFlightPlanVM : BasePageConfig
    {
        public FlightPlanViewModel Fpvm { get; set; }
        public GanttChart GanntChartData { get; set; }
        public List<Generic_DropdownList> Stores { get; set; }
        public List<Generic_DropdownList> DepartmentsOptionsArray { get; set; }
        public List<Generic_DropdownList> CategoriesOptionsArray { get; set; }
        public bool OnPremiseValue { get; set; }
    }
}
