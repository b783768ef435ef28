/*
 * Holds one imported store target row of score_scorecard_values_store_import_target: a target for
 * a scorecard, with the store, period and KPI given by code rather than by id. Each row also has a
 * Guid batch code, a company, the creating user and time, and a source string.
 * ScorecardExcelImportTargetsStoreMap binds each property to a column of the same name and makes
 * table_id the read-only key.
 */
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs
{
    public class ScorecardExcelImportTargetsStore
    {
        public int table_id
        {
            get;
            set;
        }
        public int scorecard_id
        {
            get;
            set;
        }
        public string store_code
        {
            get;
            set;
        }
        public string period_code
        {
            get;
            set;
        }
        public string kpi_code
        {
            get;
            set;
        }
        public decimal target
        {
            get;
            set;
        }
        /// <summary>
        /// Each row carries its own batch_code Guid; nothing in this class sets or checks it, so it
        /// holds whatever the caller assigns.
        /// </summary>
        public Guid batch_code
        {
            get;
            set;
        }
        public int company_id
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
        public string source
        {
            get;
            set;
        }
    }

    public class ScorecardExcelImportTargetsStoreMap : EntityMap<ScorecardExcelImportTargetsStore>
    {
        public ScorecardExcelImportTargetsStoreMap()
        {
            EntityName = "score_scorecard_values_store_import_target";

            Map(f => f.table_id).Column("table_id").ReadOnly().Key();

            Map(f => f.scorecard_id).Column("scorecard_id");

            Map(f => f.store_code).Column("store_code");

            Map(f => f.period_code).Column("period_code");

            Map(f => f.kpi_code).Column("kpi_code");

            Map(f => f.target).Column("target");

            Map(f => f.batch_code).Column("batch_code");

            Map(f => f.company_id).Column("company_id");

            Map(f => f.create_user).Column("create_user");

            Map(f => f.create_date).Column("create_date");

            Map(f => f.source).Column("source");

            AutoMap();
        }
    }
}
