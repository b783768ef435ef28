/*
 * Builds the Knockout view model for a pool question choice: the creation and last-update dates
 * are shown read-only as DD/MM/YYYY through moment, and the score observable gets a validator with
 * a maximum of 100 before AutoMap runs.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class QuestionnairePoolQuestionChoiceKo : KoObject<QuestionnairePoolQuestionChoice>
    {
        public QuestionnairePoolQuestionChoiceKo() : base()
        {
            //Set object name
            ObjectName = "QuestionnairePoolQuestionChoice";

            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            Extends = @" self.score.extend({
                            max:{
                                message: 'Value cannot be greater than 100.',
                                params: 100
                            }
                         });
                       ";

            AutoMap();
        }
    }
}
