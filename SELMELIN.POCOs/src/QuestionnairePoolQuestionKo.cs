/*
 * Builds the Knockout view model for a pool question and injects script that adapts its fields for
 * editing. The mandatory, skippable, active, photo required and correct answer flags each get a
 * computed observable that turns true and false into 1 and 2 and back. The range fields get
 * digits-only checks. The script also adds client-only observables that the server class does not
 * carry. The creation and update dates are made read-only and shown as DD/MM/YYYY through moment.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class QuestionnairePoolQuestionKo : KoObject<QuestionnairePoolQuestion>
    {
        public QuestionnairePoolQuestionKo() : base()
        {
            //Set object name
            ObjectName = "QuestionnairePoolQuestion";

            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            // Script run inside the view model, where self is the model and Data its source
            // object. allow_other_choice starts true only for a non-zero other_choice_id (12 gives
            // true, 0 gives false) and is a plain observable, so it does not follow later changes
            // to the id. Each yes/no computed reads 1 for true and 2 for false. Its write sets the
            // flag true only for a value equal to 1, and because == is used a string '1' counts
            // too, while 2 or anything else sets it false. The range patterns accept digits only,
            // so -5 and 2.5 are rejected.
            Extends = @"
                        self.allow_other_choice = ko.observable(Data.other_choice_id != 0 ? true:false);
                        self.is_mandatory_yesno = ko.computed({
                            read: function () {
                                return (self.mandatory() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.mandatory(true) : self.mandatory(false))
                            }
                        });

                        self.is_skippable_yesno = ko.computed({
                            read: function () {
                                return (self.skippable() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.skippable(true) : self.skippable(false))
                            }
                        });

                        self.is_active_yesno = ko.computed({
                            read: function () {
                                return (self.active() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.active(true) : self.active(false))
                            }
                        });

						self.is_photo_required = ko.computed({
                            read: function () {
                                return (self.photo_required() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.photo_required(true) : self.photo_required(false))
                            }
                        });

                        self.range_from.extend({
                            pattern: {
                                message: 'Only numbers are allowed.',
                                params: /^\d+$/
                            }
                        });

                        self.range_to.extend({
                            pattern: {
                                message: 'Only numbers are allowed.',
                                params: /^\d+$/
                            }
                        });

                        self.range_step.extend({
                            pattern: {
                                message: 'Only numbers are allowed.',
                                params: /^\d+$/
                            }
                        });

                        self.question_type_descr = ko.observable('');
                        self.question_section_descr = ko.observable('');
                        self.accordionNodeExpanded = ko.observable(false);

                        self.correct_answer_yesno = ko.computed({
                            read: function () {
                                return (self.correct_answer() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.correct_answer(true) : self.correct_answer(false))
                            }
                         });
                       ";

            AutoMap();
        }
    }
}
