/*
 * One node of a company chart: its chart, its parent node (0 marks the root for
 * CompanyChart.MapChartNodes), a linked approval stage, description, depth and audit fields.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.Company
{
    public class CompanyChartNode
    {
        public int node_id { get; set; }
        public int chart_id { get; set; }
        public int parent_node_id { get; set; }
        public int approval_stage_id { get; set; }
        public string node_description { get; set; }
        public int node_depth { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }


        /// <summary>
        /// Not stored; MapRecursive replaces it with a new list of direct children each time the
        /// tree is built.
        /// </summary>
        public List<CompanyChartNode> childrenNodes { get; set; }
    }
}
