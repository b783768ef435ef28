/*
 * Binds SPIFundSearch to the search_spifs entity. spif_id is the read-only key, and ten further
 * properties are named against same-named columns.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class SPIFundSearchMap : EntityMap<SPIFundSearch>
    {
        public SPIFundSearchMap()
        {
            EntityName = "search_spifs";

            Map(f => f.spif_id).Column("spif_id").Key().ReadOnly();
            Map(f => f.code).Column("code");
            Map(f => f.title).Column("title");
            Map(f => f.description).Column("description");
            Map(f => f.start_date).Column("start_date");
            Map(f => f.end_date).Column("end_date");
            Map(f => f.finalize_date).Column("finalize_date");
            Map(f => f.status).Column("status");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.recalculate).Column("recalculate");
            Map(f => f.is_deleted).Column("is_deleted");
       
            // country is the one SPIFundSearch property without an explicit Map line, so its
            // binding is left to AutoMap.
            AutoMap();
        }
    }
}
