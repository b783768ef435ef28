/*
 * Links a user to a store within a company and records the user's role there. The
 * CompanyStoreUsersMap binds the class to company_store_users, using store_id, company_id and
 * user_id together as the key.
 */
using System;

using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;

using Newtonsoft.Json;

namespace SELMELIN.POCOs.Company
{
    /// <summary>
    /// The class carries no [PrimaryKey] attribute, so its key is declared only in the map.
    /// </summary>
    public class CompanyStoreUsers
    {
        public int store_id { get; set; }
        public int company_id { get; set; }
        public int user_id { get; set; }
        public int role_id { get; set; }
        /// <summary>
        /// Audit users are strings and audit moments are split into a date and a TimeSpan time, as
        /// in CompanyStore.
        /// </summary>
        public string create_user { get; set; }
        public DateTime create_date { get;set; }
        public TimeSpan create_time { get; set; }
        public string last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
             
    }

    public class CompanyStoreUsersMap : EntityMap<CompanyStoreUsers>
    {
        public CompanyStoreUsersMap()
        {
            EntityName = "company_store_users";
            // Three Key() calls form a composite key, and none is marked ReadOnly, so the caller
            // supplies every key value.
            Map(f => f.store_id).Column("store_id").Key();
            Map(f => f.company_id).Column("company_id").Key();
            Map(f => f.user_id).Column("user_id").Key();
            // role_id is not part of the key, so one user holds a single role for each store and
            // company.
            Map(f => f.role_id).Column("role_id");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            AutoMap();
        }
    }
}
