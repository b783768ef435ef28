/*
 * Reads person details (username, names, email, phone) next to shift_person_id, person_id and
 * shift_id from person_shift_view. The map names every column explicitly and then calls AutoMap.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Binarytree.Data.Extenders;
using Binarytree.Data;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Shift
{
    /// <summary>
    /// Has no State and does not inherit SelmelinBaseEntity, so it carries no audit fields.
    /// </summary>
    public class PersonShiftView
    {
      
        public int shift_person_id { get; set; }
        public int person_id { get; set; }
        public int shift_id { get; set; }
        public string username { get; set; }
        public string first_name { get; set; }

        public string last_name { get; set; }

        public string email { get; set; }

        public string phone { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
    }
    public class PersonShiftViewMap : EntityMap<PersonShiftView>
    {
        public PersonShiftViewMap()
        {
            EntityName = "person_shift_view";

            // No member is marked Key here, unlike PersonShiftMap, where shift_person_id is the
            // read-only key.
            Map(f => f.shift_person_id).Column("shift_person_id");
            Map(f => f.person_id).Column("person_id");
            Map(f => f.shift_id).Column("shift_id");

            Map(f => f.username).Column("username");
            Map(f => f.first_name).Column("first_name");
            Map(f => f.last_name).Column("last_name");
            Map(f => f.email).Column("email");
            Map(f => f.phone).Column("phone");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.is_deleted).Column("is_deleted");

            AutoMap();
        }
    }
}
