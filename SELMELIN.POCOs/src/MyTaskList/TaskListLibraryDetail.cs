/*
 * Holds a flat read copy of a task library, built from a TasklistLibrary by the constructor below;
 * TasklistLibrary has a matching constructor that copies back the other way. The two types share
 * most columns under the same names, so each conversion is a plain field-by-field copy with no
 * lookups or checks. label and library_id have no entity counterpart, so a round trip through
 * TasklistLibrary drops them.
 */
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.MyTaskList
{
    /// <summary>
    /// Read-side library record. label and library_id exist only here and have no entity column to
    /// copy from.
    /// </summary>
    public class TasklistLibraryDetail
    {
        public int id { get; set; }
        public string label { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int library_group { get; set; }
        public int library_group_b { get; set; }
        public int library_group_c { get; set; }
        public int difficulty_level { get; set; }
        public string code { get; set; }
        public string reference_code { get; set; }
        public string question_library_code_prefix { get; set; }
        /// <summary>
        /// Both question_library_last_seq_no and last_seq are text here and in the entity, so the
        /// copy moves strings and never parses a number.
        /// </summary>
        public string question_library_last_seq_no { get; set; }
        public string last_seq { get; set; }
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
       public string auto_generate_code { get; set; }
       public int library_count { get; set; }
       public int library_id { get; set; }

        /// <summary>
        /// Leaves every property at its default: strings null, numbers 0, bools false and dates
        /// DateTime.MinValue.
        /// </summary>
        public TasklistLibraryDetail() { }

        /// <summary>
        /// Copies the entity columns. label and library_id are not set and stay null or 0 until
        /// the caller fills them.
        /// </summary>
        public TasklistLibraryDetail(TasklistLibrary data)
       {
           // data is dereferenced with no null check, so passing null throws
           // NullReferenceException before any property is set.
           id = data.id;
           title = data.title;
           description = data.description;
           library_group = data.library_group;
           is_active_record = data.is_active_record;
           groupname = data.groupname;
           groupname_b = data.groupname_b;
           groupname_c = data.groupname_c;
           difficulty_level = data.difficulty_level;
           code = data.code;
           auto_generate_code = data.auto_generate_code;
           reference_code = data.reference_code;
           library_group_b = data.library_group_b;
           library_group_c = data.library_group_c;
           difficultylevel = data.difficultylevel;
           question_library_code_prefix = data.question_library_code_prefix;
           question_library_last_seq_no = data.question_library_last_seq_no;
           last_seq = data.last_seq;
           // Audit fields are copied as stored; nothing here stamps the current time or user.
           create_date = data.create_date;
           create_user = data.create_user;
           last_update = data.last_update;
           last_user = data.last_user;
           company_id = data.company_id;
           is_deleted = data.is_deleted;
           // library_count is taken as given from the entity; nothing here recounts it.
           library_count = data.library_count;
       }

    }
}
