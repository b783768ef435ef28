using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// Filter of the visit log report: one person and one calendar month; start_date and end_date
    /// are worked out from year and month.
    /// </summary>
    public class VisitLogModel
    {
        public int person_id { get; set; }
        public int year { get; set; }
        public int month { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
    }

    /// <summary>
    /// One store visit of the visit log, with the store's visit targets and the visit's check-in
    /// and check-out times.
    /// </summary>
    public class VisitLogDTO
    {
        public int task_id { get; set; }
        public int store_id { get; set; }
        public string store_description { get; set; }
        public string location_descr { get; set; }
        public string person_name { get; set; }
        public decimal visit_target { get; set; }
        public decimal actual_visit_target { get; set; }
        public decimal actual_time_target { get; set; }
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        public string quick_response { get; set; }
        public string url { get; set; }
    }

    /// <summary>
    /// Totals of the visit log: targets and actual visits, and their ratio as a percentage text.
    /// </summary>
    public class VisitLogSum
    {
        public decimal sum_visit_target { get; set; }
        public decimal sum_actual_visit_target { get; set; }
        public string sum_actual_visit_target_perc { get; set; }
    }
}
