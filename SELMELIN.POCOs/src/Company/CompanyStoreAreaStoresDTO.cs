/*
 * Flattens one store area's own fields and one store's id, code and description into a single
 * object. No EntityMap is defined for it here, so this file does not tie it to a table.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStoreAreaStoresDTO
    {
        public int store_area_id { get; set; }
        public int company_id { get; set; }
        public string area_code { get; set; }
        public string description { get; set; }
        public int create_user { get; set; }
        public DateTime create_datetime { get; set; }
        public int last_user { get; set; }
        public DateTime last_updatetime { get; set; }
        public string comment { get; set; }
        public int store_id { get; set; }
        public string store_code { get; set; }
        public string store_description { get; set; }
    }
}
