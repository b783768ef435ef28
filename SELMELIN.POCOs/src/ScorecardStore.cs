/*
 * Describes a company store by id, company, code and description. Its map names the company_stores
 * table and then relies on AutoMap alone, with no explicit column or key declared.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class ScorecardStore
    {
    
        public int store_id
        {
            get;
            set;
        }
        public int company_id {
            get;
            set;
        }
        public string store_code
        {
            get;
            set;
        }
        public string description
        {
            get;
            set;
        }
    }

    public class ScorecardStoreMap : EntityMap<ScorecardStore>
    {
        public ScorecardStoreMap()
        {
            EntityName = "company_stores";
           
            AutoMap();
        }
    }

 
}
