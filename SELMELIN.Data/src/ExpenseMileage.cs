/*
 * Records one mileage entry with start and end readings and work and personal distances; nothing
 * here computes a distance from the readings or checks that they agree.
 */
using System;

namespace SELMELIN.Data
{
    public class ExpenseMileage
    {

        public int entry_id { get; set; }
        public int expense_id { get; set; }
        public int company_id { get; set; }
        public String mileage_date { get; set; }
        public decimal start_mileage { get; set; }
        public decimal end_mileage { get; set; }
        public decimal work_distance { get; set; }
        public decimal personal_distance { get; set; }
        public String comments { get; set; }
        public int vehicle_id { get; set; }
    }
}
