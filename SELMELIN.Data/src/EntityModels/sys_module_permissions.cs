/*
 * Holds one node of a module tree, linked upward by parent_id with its depth in depth_level.
 * permission_types is a single string, while the minimum licence, pcode and order are ints.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_module_permissions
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
    }
}
