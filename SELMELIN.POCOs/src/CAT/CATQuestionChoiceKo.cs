/*
 * Configures the Knockout view model for question choices. Both date fields are read-only and are
 * shown through moment in day/month/year form. An injected script adds validation, and AutoMap is
 * called after these settings.
 */
using SELMELIN.POCOs.Knockout;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.CAT
{
    public class CATQuestionChoiceKo : KoObject<CATQuestionChoice>
    {
        public CATQuestionChoiceKo()
        {
            ObjectName = "cat_question_choice";

            Map(p => p.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(p => p.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            // The injected script caps default_point at 100, so 100 passes and 101 fails. It also
            // makes description required, so an empty value is rejected with the given message.
            Extends = @" self.default_point.extend({
                            max:{
                                message: 'Value cannot be greater than 100.',
                                params: 100
                            }
                         });
                        self.description.extend({
                        required: {
                                    message: 'This field is required'
                                    }
                        });
                       ";

            AutoMap();
        }
    }
}
