using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one mileage entry for an expense: start and end readings, personal and work distance,
    /// a date, an entry id and a vehicle. The distances are stored apart from the readings, so
    /// nothing here keeps them equal to the difference. For example, readings 1200 and 1350 give
    /// 150, but the stored distances may add up to something else.
    /// </summary>
    public class expense_mileage
    {
        public int expense_id { get; set; }
        public int company_id { get; set; }
        public decimal start_mileage { get; set; }
        public decimal end_mileage { get; set; }
        public decimal personal_distance { get; set; }
        public string comments { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        public DateTime mileage_date { get; set; }
        public int entry_id { get; set; }
        public decimal work_distance { get; set; }
        public int vehicle_id { get; set; }
    }
}
