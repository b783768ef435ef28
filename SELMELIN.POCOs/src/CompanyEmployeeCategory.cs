using System;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Employee category; company and audit fields come from SelmelinBaseEntity.
    /// </summary>
    public class CompanyEmployeeCategory : SelmelinBaseEntity
    {
        public int person_category_id { get; set; }

        public string code { get; set; }

        public string description { get; set; }

        public Boolean active { get; set; }

        public string comments { get; set; }

    }

}
