/*
 * Holds a type_id with title, description and comments, mapped onto sys_company_tag_type. The map
 * flags type_id with Key() but, unlike the tag_id mapping in CompanyTagMap, does not call ReadOnly
 * on it.
 */
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Profile
{
    public class SysCompanyTagType
    {
        public int type_id { get; set; }
        public string description { get; set; }
        public string comments { get; set; }

        public string title { get; set; }
    }

    public class SysCompanyTagTypeMap : Binarytree.Data.Mapping.EntityMap<SysCompanyTagType>
    {
        public SysCompanyTagTypeMap()
        {
            EntityName = "sys_company_tag_type";
            Map(f => f.type_id).Column("type_id").Key();
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.title).Column("title");

        }
    }
}
