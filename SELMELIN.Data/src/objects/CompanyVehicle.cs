/*
 * Company vehicle record with a code, description, registration, make, model, production year,
 * engine capacity and comments, used by the vehicle list in CompanyExpensesInfo. The constructor
 * fills every member, so strings are empty, numbers 0 and active false.
 */
namespace SELMELIN.Data.objects
{
    public class CompanyVehicle
    {
        public CompanyVehicle()
        {
            ID = 0;
            vehicle_id = 0;
            company_id = 0;
            code = string.Empty;
            description = string.Empty;
            registration_number = string.Empty;
            make = string.Empty;
            model = string.Empty;
            // production_year and engine_cubic_capacity start at 0 and get no range check here.
            production_year = 0;
            engine_cubic_capacity = 0;
            comments = string.Empty;
            active = false;
        }
        public int ID { get; set; }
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
    }
}
