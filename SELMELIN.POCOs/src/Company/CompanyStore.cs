/*
 * Describes a company store in three shapes. CompanyStore is both the company_stores entity and an
 * Excel row, and only Store Code, Erp Code, Description and Active are exported, at positions 0 to
 * 3. SearchCompanyStore repeats those fields without report attributes, adds area_id and reads
 * search_company_stores. Both maps bind update_user to the last_user column and mark counter
 * Ignore. CompanyStoreUserInfo is a constructor-built carrier that pairs a store's id, code and
 * description with a user role id.
 */
using System;
using System.Linq;
using System.Web;

using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;

using Newtonsoft.Json;

using DataAnnotationsExtensions;

using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStore
    {
        [ExcelReportIgnore]
        public int store_id { get; set; }
        [ExcelReportIgnore]
        public int company_id { get; set; }
        [ExcelReportColumn (columnName = "Store Code",position = 0 )]
        public string store_code { get; set; }
        [ExcelReportColumn (columnName = "Erp Code",position = 1 )]
        public string erp_store_code { get; set; }
        [ExcelReportColumn (columnName = "Description",position = 2 )]
        public string description { get; set; }
        /// <summary>
        /// create_user and update_user are strings here, whereas most entities in this namespace
        /// use int user ids.
        /// </summary>
        [ExcelReportIgnore]
        public string create_user { get; set; }
        [ExcelReportIgnore]
        public DateTime create_date { get; set; }
        /// <summary>
        /// Creation and update moments are split into a DateTime date and a separate TimeSpan time.
        /// </summary>
        [ExcelReportIgnore]
        public TimeSpan create_time { get; set; }
        [ExcelReportIgnore]
        public string update_user { get; set; }
        [ExcelReportIgnore]
        public DateTime last_update { get; set; }
        [ExcelReportIgnore]
        public TimeSpan last_time { get; set; }
        [ExcelReportIgnore]
        public int location_id { get; set; }
        [ExcelReportIgnore]
        public string location_descr { get; set; }
        [ExcelReportIgnore]
        public int district_id { get; set; }
        [ExcelReportColumn(columnName = "Active",position = 3 )]
        public bool active { get; set; }
        /// <summary>
        /// counter has no column; both store maps mark it Ignore.
        /// </summary>
        [ExcelReportIgnore]
        public int counter { get; set; }
        [ExcelReportIgnore]
        public int poi_id { get; set; }
    }

    public class CompanyStoreMap : EntityMap<CompanyStore>
    {
        public CompanyStoreMap()
        {
            EntityName = "company_stores";

            // store_id is the read-only key, and rows are ordered by it in descending order.
            Map(entity => entity.store_id).Column("store_id").Key().ReadOnly().OrderBy(dbSortDirection.Desc);
            Map(entity => entity.company_id).Column("company_id");
            Map(entity => entity.store_code).Column("store_code");
            Map(entity => entity.erp_store_code).Column("erp_store_code");
            Map(entity => entity.description).Column("description");
            Map(entity => entity.create_user).Column("create_user");
            Map(entity => entity.create_date).Column("create_date");
            Map(entity => entity.create_time).Column("create_time");
            // The property update_user maps to the column last_user, so renaming either one must
            // keep this pairing.
            Map(entity => entity.update_user).Column("last_user");
            Map(entity => entity.last_update).Column("last_update");
            Map(entity => entity.last_time).Column("last_time");
            Map(entity => entity.location_id).Column("location_id");
            Map(entity => entity.location_descr).Column("location_descr");
            Map(entity => entity.district_id).Column("district_id");
            Map(entity => entity.active).Column("active");
            Map(entity => entity.counter).Ignore();
            Map(entity => entity.poi_id).Column("poi_id");
            AutoMap();
        }
    }

    /// <summary>
    /// SearchCompanyStore matches CompanyStore field for field, plus area_id, and carries no Excel
    /// attributes, so it is not laid out as a report row.
    /// </summary>
    public class SearchCompanyStore
    {
      
        public int store_id { get; set; }
      
        public int company_id { get; set; }
      
        public string store_code { get; set; }
       
        public string erp_store_code { get; set; }
     
        public string description { get; set; }
      
        public string create_user { get; set; }
      
        public DateTime create_date { get; set; }
      
        public TimeSpan create_time { get; set; }
      
        public string update_user { get; set; }
      
        public DateTime last_update { get; set; }
      
        public TimeSpan last_time { get; set; }
      
        public int location_id { get; set; }
      
        public string location_descr { get; set; }
      
        public int district_id { get; set; }
      
        public bool active { get; set; }
      
        public int counter { get; set; }
      
        public int poi_id { get; set; }
     
        public int area_id { get; set; }
   
    }

    public class SearchCompanyStoreMap : EntityMap<SearchCompanyStore>
    {
        public SearchCompanyStoreMap()
        {
            // This map reads search_company_stores instead of company_stores.
            EntityName = "search_company_stores";

            Map(entity => entity.store_id).Column("store_id").Key().ReadOnly().OrderBy(dbSortDirection.Desc);
            Map(entity => entity.company_id).Column("company_id");
            Map(entity => entity.store_code).Column("store_code");
            Map(entity => entity.erp_store_code).Column("erp_store_code");
            Map(entity => entity.description).Column("description");
            Map(entity => entity.create_user).Column("create_user");
            Map(entity => entity.create_date).Column("create_date");
            Map(entity => entity.create_time).Column("create_time");
            Map(entity => entity.update_user).Column("last_user");
            Map(entity => entity.last_update).Column("last_update");
            Map(entity => entity.last_time).Column("last_time");
            Map(entity => entity.location_id).Column("location_id");
            Map(entity => entity.location_descr).Column("location_descr");
            Map(entity => entity.district_id).Column("district_id");
            Map(entity => entity.active).Column("active");
            Map(entity => entity.counter).Ignore();
            Map(entity => entity.poi_id).Column("poi_id");
            // area_id is the only column this map has that CompanyStoreMap lacks.
            Map(entity => entity.area_id).Column("area_id");
            AutoMap();
        }
    }

    /// <summary>
    /// CompanyStoreUserInfo has no entity map and no parameterless constructor, so it is only
    /// filled through its constructor.
    /// </summary>
    public class CompanyStoreUserInfo
    {
        public int store_id { get; set; }
        public string store_code { get; set; }
        public string store_description { get; set; }

        public int user_role_id { get; set; }

        /// <summary>
        /// The arguments map one to one: storeDescr goes to store_description and userRole goes to
        /// user_role_id.
        /// </summary>
        public CompanyStoreUserInfo(int storeID, string storeCode, string storeDescr, int userRole)
        {
            this.store_id = storeID;
            this.store_code = storeCode;
            this.store_description = storeDescr;
            this.user_role_id = userRole;
        }
    }
}
