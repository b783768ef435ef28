/*
 * Maps a two-column row class to the score_scorecard_values_store_preview entity through an
 * EntityMap. value_id is the key, is read-only and sets a descending sort, while create_date is
 * mapped by name. AutoMap is called last, after these explicit column mappings.
 */
using System;
using System.Linq.Expressions;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
    public class ScorecardStorePreviewtoDelete
    {
        [PrimaryKey]
        public int value_id { get; set; }
        public DateTime create_date { get; set; }
    }

    public class ScorecardStorePreviewtoDeleteMap : EntityMap<ScorecardStorePreviewtoDelete>
    {
        public ScorecardStorePreviewtoDeleteMap()
        {
            EntityName = "score_scorecard_values_store_preview";

            Map(f => f.value_id).Column("value_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.Descending);
            Map(f => f.create_date).Column("create_date");
            
            AutoMap();
        }
    }
}
