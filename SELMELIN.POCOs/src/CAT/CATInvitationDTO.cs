/*
 * A notified-user assignment record comes in two shapes that convert into each other through
 * constructors copying all twelve shared fields one to one. The first shape carries a key
 * attribute and a State value that AutoMapper skips; the detail shape has neither, so State is
 * lost in a round trip. assign_cat_to_entities_id is a string on both sides while the other
 * identifiers are Int32, and it is passed through without parsing.
 */
namespace SELMELIN.POCOs.CAT
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using AutoMapper;
    using DataAnnotationsExtensions;
    using BTInfra.Data;

    public class Assign_CAT_To_Entities_Notified_Users : IObjectWithState
    {
        [Key]
        public Int32 id { get; set; }

        public String label { get; set; }

        public Int32 target_type { get; set; }

        /// <summary>
        /// Stored as text, not a number, so it can be null or any string; neither constructor
        /// checks its content.
        /// </summary>
        public String assign_cat_to_entities_id { get; set; }

        public Int32 teams_target_id { get; set; }

        public Int32 teams_target_type { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }


        public Assign_CAT_To_Entities_Notified_Users() { }


        /// <summary>
        /// Field-for-field copy with no checks. A null argument throws NullReferenceException, and
        /// State keeps its default.
        /// </summary>
        public Assign_CAT_To_Entities_Notified_Users(Assign_CAT_To_Entities_Notified_UsersDetail data)
        {
            id = data.id;
            label = data.label;
            target_type = data.target_type;
            assign_cat_to_entities_id = data.assign_cat_to_entities_id;
            teams_target_id = data.teams_target_id;
            teams_target_type = data.teams_target_type;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;

        }

      
    }


    public class Assign_CAT_To_Entities_Notified_UsersDetail
    {
        public Int32 id { get; set; }

        public String label { get; set; }

        public Int32 target_type { get; set; }

        public String assign_cat_to_entities_id { get; set; }

        public Int32 teams_target_id { get; set; }

        public Int32 teams_target_type { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        public Assign_CAT_To_Entities_Notified_UsersDetail() { }


        /// <summary>
        /// Inverse copy. For example, teams_target_type 3 and a null label come through unchanged
        /// as 3 and null.
        /// </summary>
        public Assign_CAT_To_Entities_Notified_UsersDetail(Assign_CAT_To_Entities_Notified_Users data)
        {
            id = data.id;
            label = data.label;
            target_type = data.target_type;
            assign_cat_to_entities_id = data.assign_cat_to_entities_id;
            teams_target_id = data.teams_target_id;
            teams_target_type = data.teams_target_type;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
        }
    }
}
