/*
 * Describes one node in a tree of module permissions. parent_id and depth_level place the node in
 * the tree, and pcode links it to the permission codes on roles.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.Company
{
    public class SysModulePermission
    {
        public int node_id { get; set; }
        public int parent_id { get; set; }
        public string title { get; set; }       
        public int depth_level { get; set; }
        public string permission_types { get; set; }
        public int minimum_licence { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int pcode { get; set; }
        public int order { get; set; }
        public bool show_dropdown { get; set; }
        /// <summary>
        /// Copies the argument, not this instance. MemberwiseClone makes a shallow copy, which here
        /// is still independent because every member is a value type or an immutable string. A null
        /// argument throws.
        /// </summary>
        public SysModulePermission Clone(SysModulePermission data)
        {
            return (SysModulePermission)data.MemberwiseClone();
        }
    }
}
