/*
 * Category record for internal suppliers, holding its own ids, the owning company, a code, a
 * description and comments; the constructor sets the ids to 0 and the strings to empty, so no
 * member starts null.
 */
namespace SELMELIN.Data.Mobile.Objects
{
    public class CompanyInternalSupplierCategoryVM
    {
        public CompanyInternalSupplierCategoryVM()
        {
            ID = 0;
            company_internal_supplier_category_id = 0;
            company_id = 0;
            code = string.Empty;
            description = string.Empty;
            comments = string.Empty;
        }

        public int ID { get; set; }
        public int company_internal_supplier_category_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
    }
}
