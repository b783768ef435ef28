/*
 * Binds CompanyChartNode to company_chart_node, with node_id as a read-only key and every stored
 * property on a same-named column.
 */
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.Company
{
    public class CompanyChartNodeMap : EntityMap<CompanyChartNode>
    {
        public CompanyChartNodeMap()
        {
            EntityName = "company_chart_node";
            Map(f => f.node_id).Column("node_id").Key().ReadOnly();
            Map(f => f.chart_id).Column("chart_id");
            // Nodes are stored flat, and the tree is rebuilt from this id. A value of 0 is what
            // MapChartNodes treats as the root.
            Map(f => f.parent_node_id).Column("parent_node_id");
            Map(f => f.approval_stage_id).Column("approval_stage_id");
            Map(f => f.node_description).Column("node_description");
            Map(f => f.node_depth).Column("node_depth");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.company_id).Column("company_id");
            // childrenNodes has no column. It is filled in memory by CompanyChart.MapChartNodes.
            Map(f => f.childrenNodes).Ignore();


            AutoMap();
        }
    }
}
