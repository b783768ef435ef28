/*
 * Holds one company's SPIF defaults and maps them onto the spif_company_settings table. The
 * defaults are an approval chart and a rewards distributor, kept both by name and by id. The class
 * also carries create and last-update user and time fields. The map declares every column
 * explicitly before calling AutoMap.
 */
using System;
using System.Web;
using SELMELIN.POCOs.Helpers;



using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class CompanySPIFSettings
    {
        public int company_id { get; set; }
        public int default_approval_chart_id { get; set; }
        /// <summary>
        /// The distributor name and its id are separate columns, and nothing in this class keeps
        /// them in step.
        /// </summary>
        public string default_rewards_distributor { get; set; }
        public int default_rewards_distributor_id { get; set; }

        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
    }
    

    public class CompanySPIFSettingsMap : EntityMap<CompanySPIFSettings>
    {
        public CompanySPIFSettingsMap()
        {
            EntityName = "spif_company_settings";
            // company_id is the only column marked Key, so rows are identified by company alone.
            Map(f => f.company_id).Column("company_id").Key();
            Map(f => f.default_approval_chart_id).Column("default_approval_chart_id");
            Map(f => f.default_rewards_distributor).Column("default_rewards_distributor");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.default_rewards_distributor_id).Column("default_rewards_distributor_id");

            AutoMap();

        }
    }
}
