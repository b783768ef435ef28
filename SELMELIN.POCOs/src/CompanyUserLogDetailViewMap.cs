/*
 * Maps CompanyUserLogDetailView onto view_scn_scorecard_imported_values_preimport_stage_detail
 * with one same-named column per property and no Key, ReadOnly or OrderBy in any chain.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs;

namespace SELMELIN.POCOs
{
    public class CompanyUserLogDetailViewMap : EntityMap<CompanyUserLogDetailView>
    {
        public CompanyUserLogDetailViewMap()
        {
            EntityName = "view_scn_scorecard_imported_values_preimport_stage_detail";

            // All eleven properties of the view class appear here, matching the eleven that its
            // copy constructor copies.
            Map(f => f.batch_id).Column("batch_id");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.scorecard_code).Column("scorecard_code");
            Map(f => f.scorecard_id).Column("scorecard_id");
            Map(f => f.kpi_code).Column("kpi_code");
            Map(f => f.kpi_id).Column("kpi_id");
            Map(f => f.period_code).Column("period_code");
            Map(f => f.period_id).Column("period_id");
            Map(f => f.entity_code).Column("entity_code");
            Map(f => f.entity_id).Column("entity_id");
            Map(f => f.error_description).Column("error_description");
            AutoMap();
        }
    }
}
