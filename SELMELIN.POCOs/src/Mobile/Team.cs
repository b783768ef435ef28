/*
 * Flattens a company store into the team shape sent to mobile clients. store_id becomes data_id
 * and store_code becomes code, while company_id, description and the active flag copy across.
 */
namespace SELMELIN.POCOs.Mobile
{
    public class Team
    {
        public Team(SELMELIN.POCOs.Company.CompanyStore store)
        {
            data_id = store.store_id;
            company_id = store.company_id;
            code = store.store_code;
            description = store.description;
            active = store.active;
        }
        public int data_id { get; set; }
        public int company_id { get; set; }      
        public string code { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
    }
}
