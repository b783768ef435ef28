/*
 * Holds one user target row of a CAT assignment in two shapes. Assign_CAT_To_Entities_Users_Target
 * implements IObjectWithState, and Assign_CAT_To_Entities_Users_TargetDetail has the same eleven
 * data fields without State. Each class has a constructor that copies all eleven fields from the
 * other unchanged. A round trip therefore keeps every value, and State stays at its default.
 */
namespace SELMELIN.POCOs.CAT
{
    using BTInfra.Data;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Web;
    using AutoMapper;


    public class Assign_CAT_To_Entities_Users_Target : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string label { get; set; }
        public string assign_cat_to_entities_id { get; set; }
        /// <summary>
        /// Both classes spell these two members with a capital Users_, unlike teams_target_id on
        /// team targets. Any mapping that pairs members by name needs the same spelling on both
        /// sides.
        /// </summary>
        public int Users_target_id { get; set; }
        public int Users_target_type { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// AutoMapper skips State because of the IgnoreMap attribute. The detail class has no State
        /// to pair with it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public Assign_CAT_To_Entities_Users_Target()
        {

        }
        /// <summary>
        /// Copies each field of the detail. State is not set and keeps its default.
        /// </summary>
        public Assign_CAT_To_Entities_Users_Target(Assign_CAT_To_Entities_Users_TargetDetail data)
        {
            this.id = data.id;
            this.label = data.label;
            this.assign_cat_to_entities_id = data.assign_cat_to_entities_id;
            this.Users_target_id = data.Users_target_id;
            this.Users_target_type = data.Users_target_type;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_user = data.last_user;
            this.last_update = data.last_update;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
    public class Assign_CAT_To_Entities_Users_TargetDetail
    {
        public int id { get; set; }
        public string label { get; set; }
        public string assign_cat_to_entities_id { get; set; }
        public int Users_target_id { get; set; }
        public int Users_target_type { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public Assign_CAT_To_Entities_Users_TargetDetail()
        {

        }
        /// <summary>
        /// Copies every field back except State.
        /// </summary>
        public Assign_CAT_To_Entities_Users_TargetDetail(Assign_CAT_To_Entities_Users_Target data)
        {
            this.id = data.id;
            this.label = data.label;
            this.assign_cat_to_entities_id = data.assign_cat_to_entities_id;
            this.Users_target_id = data.Users_target_id;
            this.Users_target_type = data.Users_target_type;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_user = data.last_user;
            this.last_update = data.last_update;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
