/*
 * Holds the key and creation time of a row in score_scorecard_values_group_preview. value_id is
 * marked as the key twice: by the PrimaryKey attribute and by Key() in the map, which also flags
 * it ReadOnly and OrderBy. create_date maps to its same-named column.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using System;

namespace SELMELIN.POCOs
{
    public class ScorecardGroupPreviewtoDelete
    {
        [PrimaryKey]
        public int value_id
        {
            get;
            set;
        }
        public DateTime create_date
        {
            get;
            set;
        }
       

    }

    public class ScorecardGroupPreviewtoDeleteMap : EntityMap<ScorecardGroupPreviewtoDelete>
    {
        public ScorecardGroupPreviewtoDeleteMap()
        {
            EntityName = "score_scorecard_values_group_preview";

            Map(f => f.value_id).Column("value_id").Key().ReadOnly().OrderBy();

            Map(f => f.create_date).Column("create_date");
            
            AutoMap();
        }
    }
}
