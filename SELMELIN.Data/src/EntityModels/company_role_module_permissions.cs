/*
 * Grants one permission to a role within a company, expressed as two int codes, pcode and
 * permission_value_pcode.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_role_module_permissions
    {
        public int permission_id { get; set; }
        public int role_id { get; set; }
        public int company_id { get; set; }
        public string comments { get; set; }
        public int pcode { get; set; }
        public int permission_value_pcode { get; set; }
    }
}
