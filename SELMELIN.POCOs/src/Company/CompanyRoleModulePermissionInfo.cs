/*
 * Pairs a module pcode with a permission value whose setter never stores zero or a negative
 * number.
 */
namespace SELMELIN.POCOs.Company
{
    public class CompanyRoleModulePermissionInfo
    {
        public int pcode { get; set; }
        // Default type for new role should be READ. Means "1000".
        private int _permission_value { get; set; }
        public int permission_value
        {
            get
            {
                return _permission_value;
            }
            set
            {
                // Zero or negative input is replaced by 1000: setting 0 or -5 stores 1000, and
                // setting 2000 stores 2000. A new object still reads 0 until the setter is called.
                if (value > 0)
                    _permission_value = value;
                else _permission_value = 1000;
            }
        }
    }    
}
