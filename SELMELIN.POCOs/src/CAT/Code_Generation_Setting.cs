/*
 * Holds code numbering settings in two parallel shapes with the same sixteen fields.
 * CodeGenerationSetting is the data-layer object with a [Key] id and a State property.
 * CodeGenerationSettingDetail is a flat carrier. Each constructor copies all sixteen fields from
 * the other shape, which leaves State at its default. The settings come in three groups
 * (questions, question libraries and CATs), and each group has a manual-input flag, a text prefix
 * and a last sequence number.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using Binarytree.Data;

namespace SELMELIN.POCOs.CAT
{
	public class CodeGenerationSetting : IObjectWithState
	{
        public CodeGenerationSetting()
        {

        }

        /// <summary>
        /// Copies every field from the detail shape. This list, the reverse constructor and both
        /// property sets must stay in step when a setting is added or renamed.
        /// </summary>
        public CodeGenerationSetting(CodeGenerationSettingDetail data)
        {
            id = data.id;
            question_manual_input = data.question_manual_input;
            question_code_prefix = data.question_code_prefix;
            question_last_seq_no = data.question_last_seq_no;
            question_library_manual_input = data.question_library_manual_input;
            question_library_code_prefix = data.question_library_code_prefix;
            question_library_last_seq_no = data.question_library_last_seq_no;
            cat_manual_input = data.cat_manual_input;
            cat_prefix = data.cat_prefix;
            cat_last_seq_no = data.cat_last_seq_no;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;

        }

        [Key]
        public int id { get; set; }

        /// <summary>
        /// First of the three groups of three settings. Nothing in these classes builds a code from
        /// them, so how the flag, prefix and number combine is decided elsewhere.
        /// </summary>
        public bool question_manual_input { get; set; }

        public string question_code_prefix { get; set; }

        /// <summary>
        /// Stored as an int, so the sequence tops out at int.MaxValue. These classes only hold and
        /// copy it and never increment it.
        /// </summary>
        public int question_last_seq_no { get; set; }

        public bool question_library_manual_input { get; set; }

        public string question_library_code_prefix { get; set; }

        public int question_library_last_seq_no { get; set; }

        public bool cat_manual_input { get; set; }

        /// <summary>
        /// This one is named cat_prefix, not cat_code_prefix like its two sibling prefixes.
        /// Renaming it means changing the detail class and both constructors too.
        /// </summary>
        public string cat_prefix { get; set; }

        public int cat_last_seq_no { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        /// <summary>
        /// Excluded from AutoMapper maps and never set by either constructor, so a converted
        /// setting has the default State.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }

public class CodeGenerationSettingDetail
{
    public CodeGenerationSettingDetail()
    {

    }

    /// <summary>
    /// Reverse of the CodeGenerationSetting constructor. State has no field here, so it does not
    /// survive this direction.
    /// </summary>
    public CodeGenerationSettingDetail(CodeGenerationSetting data)
    {
        id = data.id;
        question_manual_input = data.question_manual_input;
        question_code_prefix = data.question_code_prefix;
        question_last_seq_no = data.question_last_seq_no;
        question_library_manual_input = data.question_library_manual_input;
        question_library_code_prefix = data.question_library_code_prefix;
        question_library_last_seq_no = data.question_library_last_seq_no;
        cat_manual_input = data.cat_manual_input;
        cat_prefix = data.cat_prefix;
        cat_last_seq_no = data.cat_last_seq_no;
        create_date = data.create_date;
        create_user = data.create_user;
        last_update = data.last_update;
        last_user = data.last_user;
        company_id = data.company_id;
        is_deleted = data.is_deleted;

    }


    public int id { get; set; }

    public bool question_manual_input { get; set; }

    public string question_code_prefix { get; set; }

    public int question_last_seq_no { get; set; }

    public bool question_library_manual_input { get; set; }

    public string question_library_code_prefix { get; set; }

    public int question_library_last_seq_no { get; set; }

    public bool cat_manual_input { get; set; }

    public string cat_prefix { get; set; }

    public int cat_last_seq_no { get; set; }

    public DateTime create_date { get; set; }

    public int create_user { get; set; }

    public DateTime last_update { get; set; }

    public int last_user { get; set; }

    public int company_id { get; set; }

    public bool is_deleted { get; set; }
}
}
