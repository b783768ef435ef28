/*
 * Holds one user licence type with description, int active flag and sort order.
 */
using System.ComponentModel.DataAnnotations;
namespace SELMELIN.Data.EntityModels
{
    public class sys_user_licensetype
    {
        /// <summary>
        /// Marks type_id as the primary key, since the name does not follow the Id or ClassNameId
        /// convention.
        /// </summary>
        [Key]
        public int type_id { get; set; }
        public string type_description { get; set; }
        public int active { get; set; }
        public int order_by { get; set; }
    }
}
