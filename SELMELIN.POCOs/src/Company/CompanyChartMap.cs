/*
 * Binds CompanyChart to company_chart, with chart_id as a read-only key and the audit fields and
 * company id on same-named columns.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.Company
{
    public class CompanyChartMap : EntityMap<CompanyChart>
    {
        public CompanyChartMap()
        {
            EntityName = "company_chart";
            Map(f => f.chart_id).Column("chart_id").Key().ReadOnly();
            Map(f => f.chart_type).Column("chart_type");
            Map(f => f.title).Column("title");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");

            // root_node and nodes have no column. The caller supplies nodes, and MapChartNodes
            // derives root_node from it.
            Map(f => f.root_node).Ignore();
            Map(f => f.nodes).Ignore();

            AutoMap();
        }
    }
}
