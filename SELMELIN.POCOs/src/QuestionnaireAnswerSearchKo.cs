/*
 * Describes the Knockout view model for search result rows: four dates are read-only and shown as
 * day/month/year through moment, extra script is appended, and AutoMap is called last.
 */
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Class QuestionnaireAnswerSearchKo.
    /// </summary>
    public class QuestionnaireAnswerSearchKo : KoObject<QuestionnaireAnswerSearch>
    {
        public QuestionnaireAnswerSearchKo()
        {
            ObjectName = "QuestionnaireAnswerSearch";
            Map(f => f.start_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.end_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            // date_finished is redefined as an observable of the raw Data value with no date
            // format, and questionnaire_answer_code pads the id with zeros to 12 characters, as in
            // QuestionnaireAnswerKo.
            Extends = "\r\n                        self.date_finished = ko.observable(Data.date_finished);"
                           +
                        "\r\n                        self.questionnaire_answer_code = ko.computed(function () {\r\n                            return \"000000000000\".substring(0, \"000000000000\".toString().length - self.questionnaire_answer_id().toString().length) + self.questionnaire_answer_id().toString();\r\n                        }); ";
            AutoMap();
        }
    }
}
