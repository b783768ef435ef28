/*
 * Offers city-name suggestions for an address form by matching a typed prefix among one state's
 * cities in one language.
 */
using SELMELIN.Data.EntityModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        public List<POCOs.Generic_ListItem> GetAddressCitiesAutocomplete(String searchTerm, int stateID, string language)
        {
            // Cities are joined to their translations and matched case-insensitively on the name
            // prefix, the state and the language. Each result pairs city_id with the translated
            // name.
            return (
                from o in db.sys_city
                join t in db.sys_city_translation on o.city_id equals t.city_id
                where t.city_name.ToLower().StartsWith(searchTerm.ToLower()) &&
                o.state_id == stateID &&
                t.language.ToLower() == language.ToLower()
                select new POCOs.Generic_ListItem()
                { id = o.city_id, description = t.city_name }
                       ).ToList().ToList();


        }
    }
}
