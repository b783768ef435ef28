/*
 * Stores one value of a relation answer in the questionnaire_related_question_answer_value table.
 * It has typed slots for text, numbers, boolean, selection, date, order and attachment, and a
 * plain Knockout model for the client.
 */
namespace SELMELIN.POCOs
{
    using System;
    using Binarytree.Data.Mapping;
    using SELMELIN.POCOs.Knockout;

    public class QuestionnaireRelationAnswerValue
    {
        public int answer_detail_id { get; set; }
        public int questionnaire_relation_answer_id { get; set; }
        public string answer_text { get; set; }
        public int? answer_integer { get; set; }
        public decimal? answer_decimal { get; set; }
        public bool? answer_boolean { get; set; }
        public bool answer_selected { get; set; }
        public DateTime? answer_date { get; set; }
        public int? answer_order { get; set; }
        public int answer_attachment_id { get; set; }
        public int value_type { get; set; }
        public int base_value_id { get; set; }

        public QuestionnaireRelationAnswerValue() { }

        /// <summary>
        /// Only positive arguments are assigned. Zero or negative ids and types leave those fields
        /// at their default of 0.
        /// </summary>
        public QuestionnaireRelationAnswerValue(int questRelationAnswID, int baseValID = 0, int valueType = 0)
        {
            if (questRelationAnswID > 0){
                questionnaire_relation_answer_id = questRelationAnswID;
            }

            if (baseValID > 0)
            {
                base_value_id = baseValID;
            }
            if (valueType > 0)
            {
                value_type = valueType;
            }
        }
    }

    public class QuestionnaireRelationAnswerValueMap : EntityMap<QuestionnaireRelationAnswerValue>
    {
        public QuestionnaireRelationAnswerValueMap()
        {
            EntityName = "questionnaire_related_question_answer_value";

            // answer_detail_id is the key and is read-only to the mapper. Every other field maps
            // to a column of the same name.
            Map(f => f.answer_detail_id).Column("answer_detail_id").Key().ReadOnly();
            Map(f => f.questionnaire_relation_answer_id).Column("questionnaire_relation_answer_id");
            Map(f => f.answer_text).Column("answer_text");
            Map(f => f.answer_integer).Column("answer_integer");
            Map(f => f.answer_decimal).Column("answer_decimal");
            Map(f => f.answer_boolean).Column("answer_boolean");
            Map(f => f.answer_selected).Column("answer_selected");
            Map(f => f.answer_date).Column("answer_date");
            Map(f => f.answer_order).Column("answer_order");
            Map(f => f.answer_attachment_id).Column("answer_attachment_id");
            Map(f => f.value_type).Column("value_type");
            Map(f => f.base_value_id).Column("base_value_id"); 
            AutoMap();
        }        

    }

    /// <summary>
    /// No fields are customised, so AutoMap builds the client model from the properties as they
    /// are.
    /// </summary>
    public class QuestionnaireRelationAnswerValueKo : KoObject<QuestionnaireRelationAnswerValue>
    {
        public QuestionnaireRelationAnswerValueKo()
        {
            ObjectName = "QuestionnaireRelationAnswerValue";
            AutoMap();
        }
    }

    

}
