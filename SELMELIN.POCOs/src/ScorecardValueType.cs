/*
 * Lookup of value types per table, mapped onto score_scorecard_value_types along with the company
 * and audit columns inherited from SelmelinBaseEntity.
 */
using System.Web;

using Binarytree.Data.Mapping;




using SELMELIN.POCOs.Helpers;
using Binarytree.Data;
using System.Linq;

using Binarytree.Data.Enums;



namespace SELMELIN.POCOs
{
    public class ScorecardValueType : SelmelinBaseEntity
    {
        public int table_id { get; set; }
        public int type_id { get; set; }
        public string type_description { get; set; }

    }

    public class ScorecardValueTypeMap : EntityMap<ScorecardValueType>
    {
        public ScorecardValueTypeMap()
        {
            EntityName = "score_scorecard_value_types";

            // table_id is the only Key; it is ReadOnly and requests ascending ordering.
            Map(f => f.table_id).Column("table_id").Key().ReadOnly().OrderBy(dbSortDirection.Ascending);
            Map(f => f.type_id).Column("type_id");
            Map(f => f.type_description).Column("type_description");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            // The inherited last_update property is stored in the column last_date, not
            // last_update as in the sibling maps.
            Map(f => f.last_update).Column("last_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_time).Ignore();
            Map(f => f.last_time).Ignore();



            AutoMap();
        }
    }
}
