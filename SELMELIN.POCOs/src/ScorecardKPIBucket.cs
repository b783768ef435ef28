/*
 * Describes a KPI bucket row of score_scorecard_kpi_bucket: a numeric scope with its description,
 * a title and description, audit users and times, and a company id. ScorecardKPIBucketMap binds
 * columns by name and makes kpi_bucket_id the read-only key used for ordering.
 * ScorecardKPIBucketKo exposes the same class as a KoObject.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using System;

namespace SELMELIN.POCOs
{
    public class ScorecardKPIBucket
    {
        [PrimaryKey]
        public int kpi_bucket_id
        {
            get;
            set;
        }
        public int scope
        {
            get;
            set;
        }
        public string title
        {
            get;
            set;
        }
        public string description
        {
            get;
            set;
        }
        public int create_user
        {
            get;
            set;
        }
        public DateTime create_date
        {
            get;
            set;
        }
        public int last_user
        {
            get;
            set;
        }
        public DateTime last_update
        {
            get;
            set;
        }
        public int company_id
        {
            get;
            set;
        }
        /// <summary>
        /// scope_description sits beside the numeric scope and is mapped to its own column, so the
        /// two are read separately and nothing here keeps them consistent.
        /// </summary>
        public string scope_description
        {
            get;
            set;
        }
    }

    public class ScorecardKPIBucketMap : EntityMap<ScorecardKPIBucket>
    {
        public ScorecardKPIBucketMap()
        {
            EntityName = "score_scorecard_kpi_bucket";

            // company_id is the one property with no explicit Map call in this constructor;
            // whatever binding it gets comes from AutoMap.
            Map(f => f.kpi_bucket_id).Column("kpi_bucket_id").Key().ReadOnly().OrderBy();

            Map(f => f.scope).Column("scope");

            Map(f => f.title).Column("title");

            Map(f => f.description).Column("description");

            Map(f => f.create_user).Column("create_user");

            Map(f => f.create_date).Column("create_date");

            Map(f => f.last_update).Column("last_update");

            Map(f => f.last_user).Column("last_user");

            Map(f => f.scope_description).Column("scope_description");

            AutoMap();
        }
    }

    public class ScorecardKPIBucketKo : KoObject<ScorecardKPIBucket>
    {
        public ScorecardKPIBucketKo()
        {
            ObjectName = "ScorecardKPI";

            AutoMap();
        }
    }
}
