/*
 * Holds one company vehicle: its owning company, code, description, registration number, make,
 * model, production year, engine capacity, comments, active flag and can_delete flag. It carries
 * no logic, so rules on these values live in the code that reads and writes them.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class company_vehicle
    {
        public int vehicle_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string registration_number { get; set; }
        public string make { get; set; }
        public string model { get; set; }
        public int production_year { get; set; }
        public int engine_cubic_capacity { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        /// <summary>
        /// The creation moment is split into a DateTime date and a TimeSpan time, so a full
        /// timestamp needs both values.
        /// </summary>
        public TimeSpan create_time { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        public bool can_delete { get; set; }
    }
}
