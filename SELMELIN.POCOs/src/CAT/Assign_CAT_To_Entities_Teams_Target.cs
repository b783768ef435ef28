/*
 * Holds one team target row of a CAT assignment in two shapes. Assign_CAT_To_Entities_Teams_Target
 * implements IObjectWithState, and Assign_CAT_To_Entities_Teams_TargetDetail has the same eleven
 * data fields without State. Each class has a constructor that copies all eleven fields from the
 * other with no conversion. A round trip therefore returns the same values, while State keeps its
 * default.
 */
namespace SELMELIN.POCOs.CAT
{
    using BTInfra.Data;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Web;
    using AutoMapper;


    public class Assign_CAT_To_Entities_Teams_Target : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string label { get; set; }
        /// <summary>
        /// The link to the parent assignment is held as a string, while Assign_CAT_To_Entities.id
        /// is an int. Matching a row to its parent therefore needs a conversion on one side.
        /// </summary>
        public string assign_cat_to_entities_id { get; set; }
        public int teams_target_id { get; set; }
        public int teams_target_type { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// The IgnoreMap attribute makes AutoMapper skip State. The detail class has no member to
        /// fill from it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public Assign_CAT_To_Entities_Teams_Target()
        {

        }
        /// <summary>
        /// Copies every field of the detail. State is not assigned, so it keeps the default value
        /// of its type.
        /// </summary>
        public Assign_CAT_To_Entities_Teams_Target(Assign_CAT_To_Entities_Teams_TargetDetail data)
        {
            this.id = data.id;
            this.label = data.label;
            this.assign_cat_to_entities_id = data.assign_cat_to_entities_id;
            this.teams_target_id = data.teams_target_id;
            this.teams_target_type = data.teams_target_type;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_user = data.last_user;
            this.last_update = data.last_update;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    public class Assign_CAT_To_Entities_Teams_TargetDetail
    {
        public int id { get; set; }
        public string label { get; set; }
        public string assign_cat_to_entities_id { get; set; }
        public int teams_target_id { get; set; }
        public int teams_target_type { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public Assign_CAT_To_Entities_Teams_TargetDetail()
        {

        }
        /// <summary>
        /// Copies every field back except State, which this class does not have.
        /// </summary>
        public Assign_CAT_To_Entities_Teams_TargetDetail(Assign_CAT_To_Entities_Teams_Target data)
        {
            this.id = data.id;
            this.label = data.label;
            this.assign_cat_to_entities_id = data.assign_cat_to_entities_id;
            this.teams_target_id = data.teams_target_id;
            this.teams_target_type = data.teams_target_type;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_user = data.last_user;
            this.last_update = data.last_update;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
