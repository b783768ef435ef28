using System.Collections.Generic;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    /// <summary>
    /// One node of the permission tree; parent_id links a node to its parent by id, and hasChildren
    /// is a stored flag the tree code sets rather than a value worked out from the children.
    /// </summary>
    public class PermissionNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PermissionNode() { }

        /// <summary>
        /// Property to get and set the permission transaction id.
        /// </summary>
        public int permission_id { get; set; }

        /// <summary>
        /// Property to get and set internal permission node id.
        /// </summary>
        public int node_id { get; set; }

        /// <summary>
        /// Property to get and set parent id of permission.
        /// </summary>
        public int parent_id { get; set; }

        /// <summary>
        /// Property to get and set registered user level minimum license.
        /// </summary>
        public int minimum_licence { get; set; }

        /// <summary>
        /// Property to get and set role id of permission.
        /// </summary>
        public int role_id { get; set; }

        /// <summary>
        /// Property to get and set list of related roles id of permission.
        /// </summary>
        public List<int> related_role_ids { get; set; }

        /// <summary>
        /// Property to get and set company id of permission.
        /// </summary>
        public int company_id { get; set; }

        /// <summary>
        /// Property to get and set pcode id of permission.
        /// </summary>
        public int pcode { get; set; }

        /// <summary>
        /// Property to get and set work hierarchy level of permission.
        /// </summary>
        public int depth_level { get; set; }

        /// <summary>
        /// Property to get and set comments of permission.
        /// </summary>
        public string comments { get; set; }

        /// <summary>
        /// Property to get and set title of permission.
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// Property to get and set description of permission.
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// Property to get and set list of permission types.
        /// </summary>
        public string permission_types { get; set; }

        /// <summary>
        /// Property to get and set list of selection permission types.
        /// </summary>
        public List<POCOs.Generic_ListItem> permission_selection { get; set; }

        /// <summary>
        /// Property to get and set permission value pcode id.
        /// </summary>
        public int permission_value_pcode { get; set; }

        /// <summary>
        /// Property to get and set children status of permission.
        /// </summary>
        public bool hasChildren { get; set; }

        /// <summary>
        /// Property to get and set ordering status of permission.
        /// </summary>
        public int order { get; set; }

        /// <summary>
        /// Property to get and set link for permission help purpose.
        /// </summary>
        public string permission_help_link { get; set; }

        /// <summary>
        /// Property to get and set status of permission to show as dropdown menu.
        /// </summary>
        public bool show_dropdown { get; set; }
    }
}
