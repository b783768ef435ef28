/*
 * Tax category of a company with a code, description, comments, a percentage and an active flag,
 * all given default values by the constructor.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class CompanyTaxCategory
    {
        public CompanyTaxCategory()
        {
            ID = 0;
            category_id = 0;
            company_id = 0;
            code = string.Empty;
            description = string.Empty;
            comments = string.Empty;
            // percentage starts at 0 and no range is enforced here, so this type does not tell
            // whether 20 or 0.20 is meant.
            percentage = decimal.Zero;

            active = false;
        }

        public int ID { get; set; }
        public int category_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public decimal percentage { get; set; }

        public bool active { get; set; }
    }
}
