/*
 * Defines the shapes used to build a tree of eligible task targets. TaskBuildEligibleTargetView is
 * a flat row naming an area, store, person and role with their codes and descriptions.
 * TaskActionEligibleTargetsTreeNode is one node of the tree, and TaskActionEligibleTargetsTree
 * holds its top-level nodes. Each node keeps the ids of the row it stands for, so a selection made
 * in the tree can be traced back to area, store, role and person.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class TaskActionEligibleTargetsTree
    {
        public List<TaskActionEligibleTargetsTreeNode> nodes { get; set; }
    }

    public class TaskBuildEligibleTargetView
    {

        public int store_area_id { get; set; }

        public string store_area_description { get; set; }

        public string store_area_code { get; set; }

        public int store_id { get; set; }

        public string store_description { get; set; }

        public string store_code { get; set; }

        public int person_id { get; set; }

        public string person_code { get; set; }

        public string person_description { get; set; }

        public string attribute_ids { get; set; }

        public int role_id { get; set; }

        public string role_code { get; set; }

        public string role_description { get; set; }

        public string store_group_ids { get; set; }

        public int company_id { get; set; }

    }

    public class TaskActionEligibleTargetsTreeNode
    {
        public string title { get; set; }
        public string key { get; set; }
        public string code { get; set; }
        public bool folder { get; set; }
        public bool expanded { get; set; }
        public List<TaskActionEligibleTargetsTreeNode> children { get; set; }

        /// <summary>
        /// Only title, key and code are required. A node built with defaults has folder and
        /// expanded false, null children, zero ids and empty attribute and store-group strings, so
        /// check children for null before walking it.
        /// </summary>
        public TaskActionEligibleTargetsTreeNode(string title, string key, string code, bool folder = false, bool expanded = false,
                                                List<TaskActionEligibleTargetsTreeNode> children = null,
                                                int areaID = 0, int storeID = 0, int roleID = 0, int personID = 0, string attribute_ids = "", string storeGroupIds = "")
        {
            this.title = title;
            this.key = key;
            this.code = code;
            this.folder = folder;
            this.expanded = expanded;
            this.children = children;
            this.attribute_ids = attribute_ids;

            area_id = areaID;
            store_id = storeID;
            role_id = roleID;
            person_id = personID;
            store_group_ids = storeGroupIds;
        }

        public int area_id { get; set; }
        public int store_id { get; set; }
        public int role_id { get; set; }
        public int person_id { get; set; }
        public string attribute_ids { get; set; }
        public string store_group_ids { get; set; }


    }
}
