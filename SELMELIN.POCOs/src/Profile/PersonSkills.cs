/*
 * Pairs a person_id with a skill_id under its own id, and maps the three to person_skills with id
 * as the read-only key sorted ascending.
 */
using System.Linq;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Profile
{
    public class PersonSkills
    {
        public int id { get; set; }

        public int skill_id { get; set; }

        public int person_id { get; set; } 
    }

    public class PersonSkillsMap : EntityMap<PersonSkills>
    {
        public PersonSkillsMap()
        {
            this.EntityName = "person_skills";

            this.Map(f => f.id).Column("id")
                .Key()
                .ReadOnly()
                .OrderBy(Binarytree.Data.Enums.dbSortDirection.Asc);

            this.Map(f => f.skill_id).Column("skill_id");

            this.Map(f => f.person_id).Column("person_id");

            this.AutoMap();
        }
    }
}
