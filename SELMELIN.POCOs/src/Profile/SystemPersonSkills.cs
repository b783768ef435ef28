/*
 * Defines a skill entry of skill_id and description, a Binarytree map to sys_person_skills keyed
 * by skill_id, read-only and sorted ascending, and a KoObject named person_skill over the same
 * type.
 */
using System.Linq;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.Profile
{
    public class SystemPersonSkills
    {
        public int skill_id { get; set; }

        public string description { get; set; }
    }

    public class SystemPersonSkillsMap : EntityMap<SystemPersonSkills>
    {
        public SystemPersonSkillsMap()
        {
            this.EntityName = "sys_person_skills";

            this.Map(f => f.skill_id).Column("skill_id")
                .Key()
                .ReadOnly()
                .OrderBy(Binarytree.Data.Enums.dbSortDirection.Asc);

            this.Map(f => f.description).Column("description");

            this.AutoMap();
        }
    }

    /// <summary>
    /// Marks both skill_id and description Required under ObjectName person_skill, then calls
    /// AutoMap.
    /// </summary>
    public class SystemPersonSkillsKo : KoObject<SystemPersonSkills>
    {
        public SystemPersonSkillsKo()
        {
            this.ObjectName = "person_skill";

            this.Map(f => f.skill_id)
                .Required();

            this.Map(f => f.description)
                .Required();

            this.AutoMap();
        }
    }
}
