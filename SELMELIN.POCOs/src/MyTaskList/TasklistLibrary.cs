/*
 * Task library entity keyed on id; its constructor builds it from a TasklistLibraryDetail by
 * copying the shared columns one by one, the reverse of the detail's own constructor. State is
 * excluded from AutoMapper maps and neither constructor sets it, so a copied entity starts with
 * State at its default. For example, a detail with id 7 and label "x" becomes an entity with id 7;
 * copying that entity back gives id 7 with label null and library_id 0.
 */
using System;
using AutoMapper;
using BTInfra;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyTaskList
{
    /// <summary>
    /// Task library entity, tracked through State like the other IObjectWithState records.
    /// </summary>
    public class TasklistLibrary : IObjectWithState
    {
        /// <summary>
        /// The DataAnnotations Key attribute marks id as the entity's primary key.
        /// </summary>
        [Key]
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int library_group { get; set; }
        public int library_group_b { get; set; }
        public int library_group_c { get; set; }
        public int difficulty_level { get; set; }
        public string code { get; set; }
        public string reference_code { get; set; }
         public System.DateTime create_date { get; set; }
         public int create_user { get; set; }
         public System.DateTime last_update { get; set; }
         public int last_user { get; set; }
         public int company_id { get; set; }
         public bool is_deleted { get; set; }
         public bool is_active_record { get; set; }
         public string groupname { get; set; }
         public string groupname_b { get; set; }
         public string groupname_c { get; set; }
         public string difficultylevel { get; set; }
         public string question_library_code_prefix { get; set; }
         public string question_library_last_seq_no { get; set; }
         public string last_seq { get; set; }
         /// <summary>
         /// Held as a string, not a bool, so any value check must compare text.
         /// </summary>
         public string auto_generate_code { get; set; }
         /// <summary>
         /// comments and true_false have no counterpart in TasklistLibraryDetail, so copying this
         /// entity into a detail loses them.
         /// </summary>
         public string comments { get; set; }
         public bool true_false { get; set; } 
         public int library_count { get; set; }

        /// <summary>
        /// Excluded from AutoMapper so mapped copies never carry or overwrite tracking state.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }

        /// <summary>
        /// Leaves every property at its default, State included.
        /// </summary>
        public TasklistLibrary() { }

        /// <summary>
        /// Copies the detail record's columns. comments and true_false are not copied, so they
        /// stay null or false.
        /// </summary>
        public TasklistLibrary(TasklistLibraryDetail data)
        {
            // data is read with no null check, so a null argument throws NullReferenceException.
            id = data.id;
            title = data.title;
            description = data.description;
            library_group = data.library_group;
            groupname = data.groupname;
            groupname_b = data.groupname_b;
            groupname_c = data.groupname_c;
            difficultylevel = data.difficultylevel;
            is_active_record = data.is_active_record;
            code = data.code;
            auto_generate_code = data.auto_generate_code;
            reference_code = data.reference_code;
            library_group_b = data.library_group_b;
            library_group_c = data.library_group_c;
            difficulty_level = data.difficulty_level;
            question_library_code_prefix = data.question_library_code_prefix;
            question_library_last_seq_no = data.question_library_last_seq_no;
            last_seq = data.last_seq;
              // Audit and company fields come straight from the detail; this constructor does not
              // refresh last_update or last_user.
              create_date = data.create_date;
              create_user = data.create_user;
              last_update = data.last_update;
              last_user = data.last_user;
              company_id = data.company_id;
              is_deleted = data.is_deleted;
              // library_count is copied as given; nothing here recomputes it.
              library_count = data.library_count;
        }
    }
}
