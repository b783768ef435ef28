namespace SELMELIN.POCOs
{
    public partial class Enums
    {
        /// <summary>
        /// Which date of a task a list's date range filters on.
        /// </summary>
        public enum DateTypeFilter
        {
            STARTDATE_10 = 10,
            DEADLINE_20 = 20
        }

        /// <summary>
        /// How the flight plan's Gantt chart groups its actions.
        /// </summary>
        public enum TypeOfGroupingOption
        {
            GROUP_BY_CATEGORY = 1,
            GROUP_BY_DEPARTMENT = 2
        }
    }
}
