using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Grants one action on one module, with its parent module, to a user identified by a Guid
    /// rather than an int.
    /// </summary>
    public class sys_user_permission
    {
        public int id { get; set; }
        public System.Guid user_id { get; set; }
        public int module_id { get; set; }
        public int parent_module_id { get; set; }
        public int action_id { get; set; }
    }
}
