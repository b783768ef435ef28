/*
 * Builds the Knockout view model for a questionnaire question template: description is required,
 * audit dates are read-only and shown as day/month/year, and a block of JavaScript adds
 * client-only observables. These include yes/no wrappers that present the boolean mandatory,
 * photo_required and correct_answer observables as the values 1 and 2. The block also adds flags
 * for markdown previews and a deferred array of validation results taken from the data.
 */
using Newtonsoft.Json;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs
{
    public class QuestionnaireQuestionTemplateKo : KoObject<QuestionnaireQuestionTemplate>
    {
        public QuestionnaireQuestionTemplateKo() : base()
        {
            ObjectName = "QuestionnaireQuestionTemplate";
            Map(f => f.description).Required();
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            // allow_other_choice starts true whenever Data.other_choice_id is not 0. Each yes/no
            // computed reads 1 for true and 2 for false. Writing 1 sets the boolean true, and any
            // other value, including 2, sets it false. ValidationResults is deferred so that a
            // burst of changes notifies subscribers once.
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

						self.is_photo_required = ko.computed({
                            read: function () {
                                return (self.photo_required() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.photo_required(true) : self.photo_required(false))
                            }
                        });

                        self.question_type_descr = ko.observable('');

                        self.hasChoices = ko.observable(false);

                        self.enableQuestionMarkdownPreview = ko.observable(false);
                        self.enableCommentMarkdownPreview = ko.observable(false);
                        self.enableHintMarkdownPreview = ko.observable(false);

                        self.correct_answer_yesno = ko.computed({
                            read: function () {
                                return (self.correct_answer() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.correct_answer(true) : self.correct_answer(false))
                            }
                         });

                        self.ValidationResults = ko.observableArray(Data.ValidationResults).extend({ deferred: true });
                       ";
            AutoMap();
        }
    }
}
