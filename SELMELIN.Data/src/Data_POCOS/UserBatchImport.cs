/*
 * Holds one row of a user batch import, stored in public.company_users_batch_import, together with
 * a list of import status values for that row. UserBatchImportMap binds each string field and
 * Company_id to a lowercase column. It marks Keyid, the inherited pageConfig and ImportStatus as
 * ignored, so those values exist only in memory and never reach the table.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs;
using System.Collections.Generic;

namespace SELMELIN.Data.Data_POCOS
{
    [Table(Name = "company_users_batch_import", Schema = "public")]
    public class UserBatchImport : BasePageConfig
    {
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string StoreCode { get; set; }
        public string Email { get; set; }
        public string EmployeeCode { get; set; }
        public string Role { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public int Keyid { get; set; }
        public int Company_id { get; set; }

        [CompareColumn(CompareType.None)]
        public List<_Enums.ImportStatus> ImportStatus { get; set; }

        /// <summary>
        /// Starts ImportStatus as an empty list, so statuses can be added at once.
        /// </summary>
        public UserBatchImport()
        {
            this.ImportStatus = new List<_Enums.ImportStatus>();
        }
        /// <summary>
        /// This constructor leaves ImportStatus unset, so it stays null unless the caller assigns
        /// it.
        /// </summary>
        public UserBatchImport(int Keyid, PageConfig pageConfig)
        {
            this.Keyid = Keyid;
            this.pageConfig = pageConfig;
        }
    }
    public class UserBatchImportMap : EntityMap<UserBatchImport>
    {
        public UserBatchImportMap()
        {
            EntityName = "company_users_batch_import";
            Map(f => f.Username).Column("username");
            Map(f => f.FirstName).Column("firstname");
            Map(f => f.LastName).Column("lastname");
            Map(f => f.StoreCode).Column("storecode");
            Map(f => f.Email).Column("email");
            Map(f => f.EmployeeCode).Column("employeecode");
            Map(f => f.Role).Column("role");
            Map(f => f.Password).Column("password");
            Map(f => f.Phone).Column("phone");
            Map(f => f.Company_id).Column("company_id");
            Map(f => f.Keyid).Ignore();
            Map(f => f.pageConfig).Ignore();
            Map(f => f.ImportStatus).Ignore();

            AutoMap();
        }
    }
}
