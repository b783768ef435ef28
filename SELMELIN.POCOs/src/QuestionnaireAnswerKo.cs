/*
 * Builds the Knockout view model description for QuestionnaireAnswer: the four date fields are
 * read-only and shown through moment as day/month/year, extra script adds a padded answer code,
 * and AutoMap is called last.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    
    /// <summary>
    /// Class QuestionnaireAnswerKo.
    /// </summary>
    public class QuestionnaireAnswerKo: KoObject<QuestionnaireAnswer>
    {
        public QuestionnaireAnswerKo()
        {
            ObjectName = "QuestionnaireAnswer";

            Map(f => f.start_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.end_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            // The computed code left-pads the id with zeros to 12 characters, so id 42 gives
            // "000000000042"; an id longer than 12 digits gives a negative substring end, which
            // JavaScript treats as 0, so the id comes back unpadded.
            Extends = "\r\n                         self.questionnaire_answer_code = ko.computed(function () {\r\n                            return \"000000000000\".substring(0, \"000000000000\".toString().length - self.questionnaire_answer_id().toString().length) + self.questionnaire_answer_id().toString();\r\n                         });\r\n                       ";
            AutoMap();
        }
    }
}
