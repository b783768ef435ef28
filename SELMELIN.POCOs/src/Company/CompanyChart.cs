/*
 * Holds one company chart row plus a flat list of its nodes, which MapChartNodes turns into a
 * tree. The caller must fill nodes before calling it. It takes the node whose parent_node_id is 0
 * as root_node. MapRecursive then gives each reachable node a new childrenNodes list of the nodes
 * naming it as parent, depth first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data;
namespace SELMELIN.POCOs.Company
{
    public class CompanyChart
    {
        public int chart_id { get; set; }
        public int chart_type { get; set; }
        public string title { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

        public CompanyChartNode root_node { get; set; }
        public List<CompanyChartNode> nodes { get; set; }

        public void MapChartNodes()
        {
            // First() throws if no node has parent 0, and also if nodes is null; with several such
            // nodes, only the first in list order becomes the root.
            root_node = nodes.Where(x => x.parent_node_id == 0).First();
            MapRecursive(root_node);
        }

        private void MapRecursive(CompanyChartNode n)
        {
            n.childrenNodes = new List<CompanyChartNode>();
            // Each call scans the whole list, so a node whose parent is never reached stays out of
            // the tree.
            n.childrenNodes.AddRange(nodes.Where(x => x.parent_node_id == n.node_id));
            n.childrenNodes.ForEach(x =>
            {
                MapRecursive(x);
            });
        }
    }
}
