/*
 * Holds one value detail of a relation answer, with the same typed slots as a question answer
 * value but without the disabled flag, sub value, free text and audit fields. State is excluded
 * from AutoMapper mappings.
 */
using System;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using AutoMapper;

namespace SELMELIN.POCOs {
    public class ROQuestionnaireRelationAnswerValue : IObjectWithState {
        [PrimaryKey]
        public Int32 answer_detail_id { get; set; }
        public Int32 questionnaire_relation_answer_id { get; set; }
        public String answer_text { get; set; }
        public Nullable<Int32> answer_integer { get; set; }
        public Nullable<Decimal> answer_decimal { get; set; }
        public Nullable<Boolean> answer_boolean { get; set; }
        public Boolean answer_selected { get; set; }
        public Nullable<DateTime> answer_date { get; set; }
        public Nullable<Int32> answer_order { get; set; }
        public Int32 answer_attachment_id { get; set; }
        public Int32 value_type { get; set; }
        public Int32 base_value_id { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public ROQuestionnaireRelationAnswerValue() { }
        /// <summary>
        /// As with the question answer value, only positive arguments are copied, so (7, 0, 2) sets
        /// questionnaire_relation_answer_id 7 and value_type 2 and leaves base_value_id 0;
        /// answer_text stays null.
        /// </summary>
        public ROQuestionnaireRelationAnswerValue(Int32 questRelationAnswID, Int32 baseValID = 0, Int32 valueType = 0) {

            if (questRelationAnswID > 0) {
                this.questionnaire_relation_answer_id = questRelationAnswID;
            }
            if (baseValID > 0) {
                this.base_value_id = baseValID;
            }
            if (valueType > 0) {
                this.value_type = valueType;
            }
        }
    }
}
