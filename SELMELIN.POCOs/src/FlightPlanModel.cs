/*
 * Pairs the Gantt chart with the selected action's details for one flight plan view.
 */
namespace SELMELIN.POCOs
{
    public class FlightPlanModel
    {
        public GanttChart GanttChart { get; set; }
        public FlightPlanViewModel ActionDetail { get; set; }
    }
}
