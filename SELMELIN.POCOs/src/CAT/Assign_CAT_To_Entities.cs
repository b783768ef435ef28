/*
 * Holds one CAT assignment in two shapes. Assign_CAT_To_Entities implements IObjectWithState and
 * has a State property that AutoMapper skips, while Assign_CAT_To_Entities_Detail has the same
 * data fields and no State. Each class has a constructor that copies the other field by field.
 * Both directions copy the three target strings but not the three target lists. Both also move
 * valid_from and valid_to by eight hours in opposite directions, so a round trip gives back the
 * starting dates.
 */
namespace SELMELIN.POCOs.CAT
{
    using BTInfra.Data;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Web;
    using AutoMapper;


    /// <summary>
    /// The id property carries the DataAnnotations Key attribute. The strings teams_target,
    /// users_target and notified_user sit next to lists of typed target rows. Nothing here builds
    /// either form from the other, so the string and list forms agree only if the caller keeps them
    /// in step.
    /// </summary>
    public class Assign_CAT_To_Entities : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string assignment_title { get; set; }
        public int cat_to_assign { get; set; }
        public string teams_target { get; set; }
        public string notified_user { get; set; }
        public string users_target { get; set; }
        /// <summary>
        /// The three lists are filled only by whoever loads or sets them. Both constructors in this
        /// file leave them null, so readers must allow for null.
        /// </summary>
        public List<Assign_CAT_To_Entities_Teams_Target> teams_target_list { get; set; }
        public List<Assign_CAT_To_Entities_Users_Target> users_target_list { get; set; }
        public List<Assign_CAT_To_Entities_Notified_Users> notified_user_list { get; set; }
        public DateTime valid_from { get; set; }
        public DateTime valid_to { get; set; }
        public string title { get; set; }
        public string code { get; set; }
        public string reference_code { get; set; }
        public string description { get; set; }
        public int cat_group_a { get; set; }
        public int cat_group_b { get; set; }
        public int cat_group_c { get; set; }
        public int difficulty_level { get; set; }
        public string groupname_a { get; set; }
        public string groupname_b { get; set; }
        public string groupname_c { get; set; }
        public string difficultylevel_name { get; set; }
        public int answered { get; set; }

        /// <summary>
        /// The audit fields are copied unchanged in both directions. No constructor here stamps a
        /// new time or user.
        /// </summary>
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// The IgnoreMap attribute makes AutoMapper skip State. The detail class has no State
        /// member to pair it with.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Every field keeps its default: strings and lists are null, numbers are 0, is_deleted is
        /// false and the dates are DateTime.MinValue.
        /// </summary>
        public Assign_CAT_To_Entities()
        {

        }
        /// <summary>
        /// Copies each scalar field of the detail, including the three target strings. The three
        /// lists stay null, and State is left at the default of its type because the detail has
        /// nothing to copy from.
        /// </summary>
        public Assign_CAT_To_Entities(Assign_CAT_To_Entities_Detail data)
        {
            this.id = data.id;
            this.assignment_title = data.assignment_title;
            this.teams_target = data.teams_target;
            this.notified_user = data.notified_user;
            this.users_target = data.users_target;
            this.cat_to_assign = data.cat_to_assign;
            // This direction adds 8 hours to both validity dates and the reverse constructor takes
            // them off again. For example, a detail valid_from of 2:00 becomes 10:00 here and 2:00
            // again when converted back.
            this.valid_from = data.valid_from.AddHours(8);
            // Adding 8 hours to DateTime.MaxValue or to anything within 8 hours of it throws
            // ArgumentOutOfRangeException, so a detail with unset or extreme dates can make this
            // constructor fail.
            this.valid_to = data.valid_to.AddHours(8);
            this.title = data.title;
            this.code = data.code;
            this.reference_code = data.reference_code;
            this.description = data.description;
            this.cat_group_a = data.cat_group_a;
            this.cat_group_b = data.cat_group_b;
            this.cat_group_c = data.cat_group_c;
            this.difficulty_level = data.difficulty_level;
            this.groupname_a = data.groupname_a;
            this.groupname_b = data.groupname_b;
            this.groupname_c = data.groupname_c;
            this.difficultylevel_name = data.difficultylevel_name;
            this.answered = data.answered;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Mirrors the entity's data fields with no Key attribute and no State. It is the shape the
    /// entity is converted to and from.
    /// </summary>
    public class Assign_CAT_To_Entities_Detail
    {
        public int id { get; set; }
        public string assignment_title { get; set; }
        public int cat_to_assign { get; set; }
        public string teams_target { get; set; }
        public string notified_user { get; set; }
        public string users_target { get; set; }
        public List<Assign_CAT_To_Entities_Teams_Target> teams_target_list { get; set; }
        public List<Assign_CAT_To_Entities_Users_Target> users_target_list { get; set; }
        public List<Assign_CAT_To_Entities_Notified_Users> notified_user_list { get; set; }
        public DateTime valid_from { get; set; }
        public DateTime valid_to { get; set; }
        public string title { get; set; }
        public string code { get; set; }
        public string reference_code { get; set; }
        public string description { get; set; }
        public int cat_group_a { get; set; }
        public int cat_group_b { get; set; }
        public int cat_group_c { get; set; }
        public int difficulty_level { get; set; }
        public string groupname_a { get; set; }
        public string groupname_b { get; set; }
        public string groupname_c { get; set; }
        public string difficultylevel_name { get; set; }
        public int answered { get; set; }


        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        /// <summary>
        /// Leaves every field at its default, the same as the entity's parameterless constructor.
        /// </summary>
        public Assign_CAT_To_Entities_Detail()
        {

        }
        /// <summary>
        /// Takes the 8 hours that the entity's validity dates carry off them, copies the other
        /// dates unchanged and leaves the three target lists null. Callers must populate
        /// the lists after conversion if they are needed.
        /// </summary>
        public Assign_CAT_To_Entities_Detail(Assign_CAT_To_Entities data)
        {
            this.id = data.id;
            this.assignment_title = data.assignment_title;
            this.teams_target = data.teams_target;
            this.notified_user = data.notified_user;
            this.users_target = data.users_target;
            this.cat_to_assign = data.cat_to_assign;
            // A valid_from that is still DateTime.MinValue cannot move 8 hours earlier, so
            // AddHours(-8) throws ArgumentOutOfRangeException for an entity whose dates were never
            // set. The same applies to valid_to below.
            this.valid_from = data.valid_from.AddHours(-8);
            this.valid_to = data.valid_to.AddHours(-8);
            this.title = data.title;
            this.code = data.code;
            this.reference_code = data.reference_code;
            this.description = data.description;
            this.cat_group_a = data.cat_group_a;
            this.cat_group_b = data.cat_group_b;
            this.cat_group_c = data.cat_group_c;
            this.difficulty_level = data.difficulty_level;
            this.groupname_a = data.groupname_a;
            this.groupname_b = data.groupname_b;
            this.groupname_c = data.groupname_c;
            this.difficultylevel_name = data.difficultylevel_name;
            this.answered = data.answered;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
