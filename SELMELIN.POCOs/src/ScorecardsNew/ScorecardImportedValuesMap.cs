/*
 * Binds ScorecardImportedValues to the scn_scorecard_imported_values entity with one explicit
 * column per property except State, then calls AutoMap.
 */
using Binarytree.Data.Mapping;
using System.ComponentModel;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardImportedValuesMap : EntityMap<ScorecardImportedValues>
	{
		public ScorecardImportedValuesMap()
		{
			EntityName = "scn_scorecard_imported_values";
            #region Mappings

            // Only id carries Key, ReadOnly and OrderBy; every column string repeats its property
            // name.
            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
            Map(f => f.scorecard_id).Column("scorecard_id");
            Map(f => f.kpi_id).Column("kpi_id");
            Map(f => f.period_id).Column("period_id");
            Map(f => f.entity_id).Column("entity_id");
            // entity_code, batch_id and entity_value are mapped before entity_type, unlike their
            // declaration order; each call picks its property through the lambda rather than by
            // position.
            Map(f => f.entity_code).Column("entity_code");
            Map(f => f.batch_id).Column("batch_id");
            Map(f => f.entity_value).Column("entity_value");
            Map(f => f.entity_type).Column("entity_type");
            Map(f => f.data_type_id).Column("data_type_id");
            Map(f => f.mapping_name).Column("mapping_name");
            Map(f => f.origin).Column("origin");
            Map(f => f.comment).Column("comment");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.is_deleted).Column("is_deleted");
			#endregion
			// AutoMap comes after all explicit mappings, so new Map lines belong inside the region
			// above.
			AutoMap();
		}
	}
}
