/*
 * Projects a company department row onto the smaller shape sent to mobile clients. It copies id,
 * code and description, and exposes is_deleted as deleted.
 */
namespace SELMELIN.POCOs.Mobile
{
    public class Department
    {
        public Department(SELMELIN.POCOs.Company.CompanyDepartments department)
        {
            id = department.id;
            code = department.code;
            deleted = department.is_deleted;
            description = department.description;
        }

        public int id { get; set; }
        public string code { get; set; }
        public string description { get; set; }

        public bool deleted { get; set; }
    }
}
