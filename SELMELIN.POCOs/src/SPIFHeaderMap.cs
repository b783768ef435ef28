/*
 * Binds SPIFHeader to the spif_header entity. spif_id is the read-only key, and every other stored
 * property is named against a column of the same name. Three members are ignored:
 * funding_vendor_description, IsValid and ValidationResults. AutoMap is called last, after the
 * explicit mappings.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class SPIFHeaderMap : EntityMap<SPIFHeader>
    {
        public SPIFHeaderMap()
        {
            EntityName = "spif_header";

            // SPIFund.prepareDetails copies the header's spif_id into its conditions and rewards,
            // so they take whatever key value the header holds at that moment.
            Map(f => f.spif_id).Column("spif_id").Key().ReadOnly();
            Map(f => f.title).Column("title");
            Map(f => f.description).Column("description");
            Map(f => f.scope).Column("scope");
            Map(f => f.spif_type).Column("spif_type");
            Map(f => f.transaction_type).Column("transaction_type");
            Map(f => f.start_date).Column("start_date");
            Map(f => f.end_date).Column("end_date");
            Map(f => f.release_date).Column("release_date");
            Map(f => f.finalize_date).Column("finalize_date");
            Map(f => f.user_targets).Column("user_targets");
            Map(f => f.store_targets).Column("store_targets");
            Map(f => f.status).Column("status");
            Map(f => f.approval_phase).Column("approval_phase");
            Map(f => f.approvers).Column("approvers");
            Map(f => f.is_funded).Column("is_funded");
            Map(f => f.funded_by_vendor).Column("funded_by_vendor");
            // This field sits among mapped columns but is ignored, so values set on it do not
            // reach spif_header through this map.
            Map(f => f.funding_vendor_description).Ignore();
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.reason_finished).Column("reason_finished");
            Map(f => f.is_approved).Column("is_approved");
            Map(f => f.recalculate).Column("recalculate");
            Map(f => f.last_rewards_calculation).Column("last_rewards_calculation");
            Map(f => f.is_deleted).Column("is_deleted");
            Map(f => f.country).Column("country");

            Map(f => f.IsValid).Ignore();
            Map(f => f.ValidationResults).Ignore();
            
            AutoMap();
        }
    }
}
