/*
 * Internal supplier record with identifying codes, a category, address parts and an active flag.
 * The constructor gives every member a value: zero ids, empty strings and active false. A fresh
 * instance therefore carries no nulls.
 */
namespace SELMELIN.Data.Mobile.Objects
{
    public class CompanyInternalSupplierVM
    {
        public CompanyInternalSupplierVM()
        {
            ID = 0;
            company_internal_supplier_id = 0;
            // The category and each location part are held twice, once as an id and once as
            // display text; the constructor sets both halves, and nothing here keeps them in step
            // when only one of them changes.
            category_id = 0;
            category = string.Empty;
            company_id = 0;
            code = string.Empty;
            name = string.Empty;
            description = string.Empty;
            uid = string.Empty;
            comments = string.Empty;
            address = string.Empty;
            postcode = string.Empty;
            state_id = 0;
            city_id = 0;
            country_id = 0;
            state = string.Empty;
            city = string.Empty;
            country = string.Empty;

            // A new supplier starts inactive until active is set.
            active = false;
        }

        public int ID { get; set; }
        public int company_internal_supplier_id { get; set; }
        public int company_id { get; set; }
        public int category_id { get; set; }
        public string category { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string uid { get; set; }
        public string comments { get; set; }
        public string address { get; set; }
        public string postcode { get; set; }
        public int state_id { get; set; }
        public string state { get; set; }
        public int city_id { get; set; }
        public string city { get; set; }
        public int country_id { get; set; }
        public string country { get; set; }
        public bool active { get; set; }
    }
}
