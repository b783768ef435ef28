/*
 * Company entry used in CompaniesInfo lists, with a name, a description, an industry id and its
 * business types held as one string.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class CompanyVM
    {
        public CompanyVM()
        {
            ID = 0;
            company_id = 0;
            name = string.Empty;
            description = string.Empty;
            industry_id = 0;
            business_types = string.Empty;

            // profile starts false; the constructor leaves the ids at 0 and the strings empty.
            profile = false;
        }

        public int ID { get; set; }
        public int company_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public int industry_id { get; set; }
        public string business_types { get; set; }

        public bool profile { get; set; }
    }
}
