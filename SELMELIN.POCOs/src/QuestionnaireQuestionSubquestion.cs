/*
 * Describes a subquestion that belongs to a questionnaire question and a questionnaire, with audit
 * and company fields. It maps the subquestion to the questionnaire_question_subquestion entity,
 * with subquestion_id as the read-only key.
 */
using System;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs {
    public class QuestionnaireQuestionSubquestion {

        public int subquestion_id { get; set; }
        public int questionnaire_question_id { get; set; }
        public int questionnaire_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

    }

    public class QuestionnaireQuestionSubquestionMap : EntityMap<QuestionnaireQuestionSubquestion> {

        public QuestionnaireQuestionSubquestionMap() {
            EntityName = "questionnaire_question_subquestion";
            // Only the key is configured by hand; every other property is left for AutoMap to pick
            // up by name.
            Map(f => f.subquestion_id).Key().ReadOnly();
            AutoMap();
        }

    }


}
