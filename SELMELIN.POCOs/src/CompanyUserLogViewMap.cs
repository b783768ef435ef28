/*
 * Maps CompanyUserLogView onto view_scn_scorecard_imported_values_preimport_stage with five
 * same-named columns; no property is marked Key, so the rows have no mapped identity.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs;

namespace SELMELIN.POCOs
{
    public class CompanyUserLogViewMap : EntityMap<CompanyUserLogView>
    {
        public CompanyUserLogViewMap()
        {
            EntityName = "view_scn_scorecard_imported_values_preimport_stage";

            Map(f => f.create_date).Column("create_date");
            Map(f => f.batch_ids).Column("batch_ids");
            Map(f => f.total_records).Column("total_records");
            Map(f => f.succeeded_record).Column("succeeded_record");
            Map(f => f.failed_record).Column("failed_record");
            AutoMap();
        }
    }
}
