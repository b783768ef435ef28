/*
 * Holds the detail form of a question library: the data fields of QuestionLibrary without its
 * State, plus a constructor that fills them from a stored record. Together with the copy
 * constructor on QuestionLibrary, it lets a record pass between the two forms. Neither direction
 * checks or converts a value, so every data field comes back as it went in.
 */
using System;
using BTInfra.Data;

namespace SELMELIN.POCOs.CAT
{
    /// <summary>
    /// Detail form of QuestionLibrary with the same fields and no State. Any new field has to be
    /// added to both constructors.
    /// </summary>
    public class QuestionLibraryDetail
    {
        /// <summary>
        /// Unlike id on the stored form, this id carries no Key attribute; here it is a plain
        /// property that the constructor copies.
        /// </summary>
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int library_group { get; set; }
        public int library_group_b { get; set; }
        public int library_group_c { get; set; }
        public int difficulty_level { get; set; }
        public string code { get; set; }
        public string reference_code { get; set; }
        /// <summary>
        /// Kept as strings, as on the stored form, so copying between the forms needs no
        /// conversion.
        /// </summary>
        public string question_library_code_prefix { get; set; }
        public string question_library_last_seq_no { get; set; }
        public string last_seq { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public Boolean is_deleted { get; set; }
        public bool is_active_record { get; set; }
        public string groupname { get; set; }
        public string groupname_b { get; set; }
        public string groupname_c { get; set; }
        public string difficultylevel { get; set; }
        public string auto_generate_code { get; set; }
        /// <summary>
        /// Taken straight from the source record; nothing here counts anything, so the value is
        /// whatever the stored form held.
        /// </summary>
        public int library_count { get; set; }

        /// <summary>
        /// Written out because the copy constructor would otherwise suppress the implicit
        /// parameterless constructor.
        /// </summary>
        public QuestionLibraryDetail() { }
        /// <summary>
        /// Field-by-field copy; a null argument throws. Both the numeric difficulty_level and the
        /// difficultylevel name are copied.
        /// </summary>
        public QuestionLibraryDetail(QuestionLibrary data)
        {
            // All 25 data properties are set from data in an order unlike their declarations,
            // which does no harm because no assignment reads this. For example, a record with id 7
            // and library_count 3 gives a detail with id 7 and library_count 3.
            this.id = data.id;
            this.title = data.title;
            this.description = data.description;
            this.library_group = data.library_group;
            this.is_active_record = data.is_active_record;
            this.groupname = data.groupname;
            this.groupname_b = data.groupname_b;
            this.groupname_c = data.groupname_c;
            this.difficulty_level = data.difficulty_level;
            this.code = data.code;
            this.auto_generate_code = data.auto_generate_code;
            this.reference_code = data.reference_code;
            this.library_group_b = data.library_group_b;
            this.library_group_c = data.library_group_c;
            this.difficultylevel = data.difficultylevel;
            this.question_library_code_prefix = data.question_library_code_prefix;
            this.question_library_last_seq_no = data.question_library_last_seq_no;
            this.last_seq = data.last_seq;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.library_count = data.library_count;
        }
    }
}
