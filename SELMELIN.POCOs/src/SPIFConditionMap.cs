/*
 * Binds SPIFCondition to the spif_condition entity. The key column is marked read-only, the ten
 * other scalar columns are named explicitly, and the two detail objects are ignored before AutoMap
 * runs.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class SPIFConditionMap : EntityMap<SPIFCondition>
    {
        public SPIFConditionMap()
        {
            EntityName = "spif_condition";

            Map(f => f.spif_condition_id).Column("spif_condition_id").Key().ReadOnly();
            
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.title).Column("title");
            Map(f => f.scope).Column("scope");
            Map(f => f.criteria_type).Column("criteria_type");
            Map(f => f.condition_type).Column("condition_type");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");

            // The detail objects are composite types, not columns. SPIFund.prepareDetails copies
            // spif_id onto the condition itself, not into these.
            Map(f => f.SalesCriteriaParams).Ignore();
            Map(f => f.ScorecardCriteriaParams).Ignore();
            
            AutoMap();
        }
    }
}
