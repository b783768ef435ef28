/*
 * Holds one value detail of a question answer, with separate slots for text, integer, decimal,
 * boolean, date, selection and order, so each answer type fills the one it uses. State carries its
 * change state through IObjectWithState and is excluded from AutoMapper mappings.
 */
using System;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using AutoMapper;

namespace SELMELIN.POCOs {
    public class ROQuestionnaireQuestionAnswerValue : IObjectWithState {
        [PrimaryKey]
        public Int32 answer_detail_id { get; set; }
        public Int32 questionnaire_question_answer_id { get; set; }
        public String answer_text { get; set; }
        public Nullable<Int32> answer_integer { get; set; }
        public Nullable<Decimal> answer_decimal { get; set; }
        public Nullable<Boolean> answer_boolean { get; set; }
        public Boolean answer_selected { get; set; }
        public Boolean is_disabled { get; set; }
        public Nullable<DateTime> answer_date { get; set; }
        public Nullable<Int32> answer_order { get; set; }
        public Int32 answer_attachment_id { get; set; }
        public Int32 value_type { get; set; }
        public Int32 base_value_id { get; set; }
        public Int32 sub_value_id { get; set; }
        public Int32 create_user { get; set; }
        public DateTime create_date { get; set; }
        public Int32 last_user { get; set; }
        public DateTime last_update { get; set; }
        public Int32 company_id { get; set; }
        public String free_text_answer { get; set; }
        [IgnoreMap]
        public State State { get; set; }
        public ROQuestionnaireQuestionAnswerValue() { }
        /// <summary>
        /// Copies an id or type only when it is greater than zero, so 0 or a negative value leaves
        /// the field at 0. For example, (12, 0, 3) sets questionnaire_question_answer_id 12 and
        /// value_type 3 and leaves base_value_id 0. subQuestID goes into sub_value_id.
        /// </summary>
        public ROQuestionnaireQuestionAnswerValue(
            Int32 questQuestionAnswID, 
            Int32 baseValID = 0, 
            Int32 valueType = 0, 
            Int32 subQuestID = 0,
            Boolean is_disabled = false) {

            // Only this constructor sets free_text_answer to an empty string; the parameterless
            // one leaves it null.
            free_text_answer = String.Empty;

            if (questQuestionAnswID > 0) {
                this.questionnaire_question_answer_id = questQuestionAnswID;
            }
            if (baseValID > 0) {
                this.base_value_id = baseValID;
            }
            if (valueType > 0) {
                this.value_type = valueType;
            }
            if (subQuestID > 0) {
                this.sub_value_id = subQuestID;
            }

            this.is_disabled = is_disabled;
        }
    }
}
