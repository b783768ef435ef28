/*
 * Carries a CAT setting together with lists of its levels and flow rules, as a richer form of the
 * flat CATSetting record. Its scalar properties match CATSetting's one for one, and its second
 * constructor copies them over from a CATSetting but leaves both lists unset. Callers that convert
 * an entity to this form must fill cat_setting_level and cat_flow_rule themselves. Converting back
 * with the CATSetting constructor loses the lists. Unlike CATSetting, it has no State property and
 * no key attribute.
 */
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.CAT
{
    public class CATSettingDetail
    {
        public int id { get; set; }
        public string title { get; set; }
        public string code { get; set; }
        public string reference_code { get; set; }
        public string description { get; set; }
        public int cat_group_a { get; set; }
        public int cat_group_b { get; set; }
        public int cat_group_c { get; set; }
        public int difficulty_level { get; set; }
        public bool is_active { get; set; }
        public DateTime valid_from { get; set; }
        public DateTime valid_to { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string groupname_a { get; set; }
        public string groupname_b { get; set; }
        public string groupname_c { get; set; }
        public string difficultylevel_name { get; set; }
        public string cat_code_prefix { get; set; }
        public string cat_last_seq_no { get; set; }
        public string last_seq { get; set; }
        public string auto_generate_code { get; set; }
        public bool re_answer { get; set; }
        public int re_answer_allowence_type { get; set; }
        public int re_answer_allowence_limit { get; set; }
        public int no_of_questions { get; set; }
        public int time_allowed { get; set; }
        public int starting_action { get; set; }
        public int starting_level { get; set; }
        public int scoring_methods { get; set; }
        public int min_threshold { get; set; }
        public int min_value { get; set; }
        public int max_threshold { get; set; }
        public int max_value { get; set; }
        public int reference_max_points { get; set; }
        public bool is_reference_max_points { get; set; }

        /// <summary>
        /// Both constructors leave this null, so code that reads it must check for null or fill it
        /// first. Its items are CATSettingLevelDetail objects, which have their own converting
        /// constructor from CATSettingLevel.
        /// </summary>
        public List<CATSettingLevelDetail> cat_setting_level { get; set; }

        /// <summary>
        /// Both constructors also leave this null, and nothing in this class fills it.
        /// </summary>
        public List<CATFlowRuleDetail> cat_flow_rule { get; set; }

        /// <summary>
        /// Leaves both lists and all strings null, numbers at 0 and DateTimes at DateTime.MinValue.
        /// </summary>
        public CATSettingDetail() { }

        /// <summary>
        /// Copies every scalar field from a CATSetting and is the reverse of
        /// CATSetting(CATSettingDetail). The source's State is not carried, because this class has
        /// no such property. Example: a CATSetting with id 7 and no_of_questions 20 gives a detail
        /// with id 7, no_of_questions 20, cat_setting_level null and cat_flow_rule null. A null
        /// data throws NullReferenceException.
        /// </summary>
        public CATSettingDetail(CATSetting data)
        {
            this.id = data.id;
            this.title = data.title;
            this.code = data.code;
            this.reference_code = data.reference_code;
            this.description = data.description;
            this.cat_group_a = data.cat_group_a;
            this.cat_group_b = data.cat_group_b;
            this.cat_group_c = data.cat_group_c;
            this.difficulty_level = data.difficulty_level;
            this.is_active = data.is_active;
            this.valid_from = data.valid_from;
            this.valid_to = data.valid_to;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.auto_generate_code = data.auto_generate_code;
            this.groupname_a = data.groupname_a;
            this.groupname_b = data.groupname_b;
            this.groupname_c = data.groupname_c;
            this.difficultylevel_name = data.difficultylevel_name;
            this.cat_code_prefix = data.cat_code_prefix;
            this.cat_last_seq_no = data.cat_last_seq_no;
            this.last_seq = data.last_seq;
            this.re_answer = data.re_answer;
            this.re_answer_allowence_type = data.re_answer_allowence_type;
            this.re_answer_allowence_limit = data.re_answer_allowence_limit;
            this.no_of_questions = data.no_of_questions;
            this.time_allowed = data.time_allowed;
            this.starting_action = data.starting_action;
            this.starting_level = data.starting_level;
            this.scoring_methods = data.scoring_methods;
            this.min_threshold = data.min_threshold;
            this.min_value = data.min_value;
            this.max_threshold = data.max_threshold;
            this.max_value = data.max_value;
            this.reference_max_points = data.reference_max_points;
            this.is_reference_max_points = data.is_reference_max_points;
        }
    }
}
