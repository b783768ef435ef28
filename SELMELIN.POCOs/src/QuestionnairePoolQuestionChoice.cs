/*
 * Describes one answer choice of a pool question and maps it to the
 * questionnaire_pool_question_choice table. Each choice stores its question id and its pool id, a
 * score, an order number, flags, and ids of a next question and a next group. The map gives every
 * property a column of the same name except is_choice_other, which is held only on the object; the
 * company and audit columns come from the SelmelinBaseEntity base class.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class QuestionnairePoolQuestionChoice : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int questionnaire_pool_question_choice_id { get; set; }

        public int questionnaire_pool_question_id { get; set; }

        public int questionnaire_pool_id { get; set; }

        public string description { get; set; }

        public string comments { get; set; }

        /// <summary>
        /// Both next ids are plain ints, so a choice with no next question or group set holds 0.
        /// </summary>
        public int next_questionnaire_question_id { get; set; }

        public int next_questionnaire_group_id { get; set; }

        /// <summary>
        /// The client view model caps this at 100; the server class has no range attribute on it.
        /// </summary>
        public decimal score { get; set; }

        public int order_no { get; set; }

        public bool is_disabled { get; set; }

        public bool default_selection { get; set; }

        public bool is_choice_other { get; set; }

        public bool exclude_question_from_points { get; set; }

        public bool require_comment_on_selection { get; set; }
    }

    public class QuestionnairePoolQuestionChoiceMap : EntityMap<QuestionnairePoolQuestionChoice>
    {
        public QuestionnairePoolQuestionChoiceMap()
        {
            EntityName = "questionnaire_pool_question_choice";

            // The id is the key and is flagged read-only and as the ordering column in the map.
            Map(f => f.questionnaire_pool_question_choice_id).Column("questionnaire_pool_question_choice_id").Key().ReadOnly().OrderBy();

            Map(f => f.questionnaire_pool_question_id).Column("questionnaire_pool_question_id");

            Map(f => f.questionnaire_pool_id).Column("questionnaire_pool_id");

            Map(f => f.company_id).Column("company_id");

            Map(f => f.description).Column("description");

            Map(f => f.comments).Column("comments");

            Map(f => f.next_questionnaire_question_id).Column("next_questionnaire_question_id");

            Map(f => f.next_questionnaire_group_id).Column("next_questionnaire_group_id");

            Map(f => f.score).Column("score");

            Map(f => f.create_user).Column("create_user");

            Map(f => f.create_date).Column("create_date");

            Map(f => f.create_time).Column("create_time");

            Map(f => f.last_user).Column("last_user");

            Map(f => f.last_update).Column("last_update");

            Map(f => f.last_time).Column("last_time");

            Map(f => f.order_no).Column("order_no");

            Map(f => f.is_disabled).Column("is_disabled");

            Map(f => f.default_selection).Column("default_selection");

            Map(f => f.exclude_question_from_points).Column("exclude_question_from_points");

            Map(f => f.require_comment_on_selection).Column("require_comment_on_selection");

            // is_choice_other is the only declared property left off the table, so its value lives
            // only in memory.
            Map(f => f.is_choice_other).Ignore();

            AutoMap();
        }
    }
}
