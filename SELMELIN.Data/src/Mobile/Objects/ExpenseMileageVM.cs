/*
 * One mileage entry for an expense, with a date, start and end readings, work and personal
 * distances, comments and a vehicle id.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class ExpenseMileageVM
    {
        public int ID { get; set; }
        public int entry_id { get; set; }
        public int expense_id { get; set; }
        public int expense_mobile_id { get; set; }
        public int company_id { get; set; }

        public DateTime mileage_date { get; set; }

        public decimal start_mileage { get; set; }
        public decimal end_mileage { get; set; }
        /// <summary>
        /// The distances are stored as given; nothing here derives them from the two readings.
        /// </summary>
        public decimal work_distance { get; set; }
        public decimal personal_distance { get; set; }
        public string comments { get; set; }

        public int vehicle_id { get; set; }
    }
}
