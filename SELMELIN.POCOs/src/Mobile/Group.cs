/*
 * Flattens a company store-group row for mobile clients. store_group_id becomes data_id and
 * group_code becomes code, while company_id and description copy across unchanged.
 */
namespace SELMELIN.POCOs.Mobile
{
   public class Group
    {

       public Group(SELMELIN.POCOs.Company.CompanyStoreGroup group)
        {
            data_id = group.store_group_id;
            company_id = group.company_id;
            description = group.description;
            code = group.group_code;
        }
        public int data_id { get; set; }
        public int company_id { get; set; }      
        public string code { get; set; }
        public string description { get; set; }
    }
}
