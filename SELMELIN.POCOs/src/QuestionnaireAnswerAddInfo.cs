/*
 * Carries the input for adding questionnaire answers: the questionnaire, the user and store
 * targets, and iteration and count values. A knockout wrapper class registers it under a fixed
 * object name and maps its properties.
 */
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class QuestionnaireAnswerAddInfo : SelmelinBaseEntity
    {
        public int questionnaire_id { get; set; }

        /// <summary>
        /// The list rule takes target_stores being an empty string as its prerequisite, which
        /// holds, for example, when target_storesList has no entries.
        /// </summary>
        [TranslationKey(translationKey: @"Questionnaire.UsersTarget", defaultKeyValue: @"Users Target")]
        [CustomListRequired(ValidationType = ValidationType.Always, SecondRequiredFieldKey = @"target_storesList", 
            PrerequisitePropertyName = @"target_stores", PrerequisitePropertyOperator = ValidationCompareOperator.Equal, PrerequisitePropertyValue = @"")]
        public List<string> targetList { get; set; }

        [TranslationKey(translationKey: @"Questionnaire.StoresTarget", defaultKeyValue: @"Stores Target")]
        public List<string> target_storesList { get; set; }
        
        /// <summary>
        /// Joins the store list with commas, so ["A","B"] reads as "A,B"; string.Join throws if the
        /// list itself is null.
        /// </summary>
        public string target_stores 
        {
            get { return string.Join(@",", target_storesList); }
        }

        public int CreatedAnswersCount { get; set; }
        public int target_iteration { get; set; }
    }

    public class QuestionnaireAnswerAddInfoKo : KoObject<QuestionnaireAnswerAddInfo>
    {
        public QuestionnaireAnswerAddInfoKo() : base()
        {
            this.ObjectName = "QuestionnaireAnswerAddInfo";
            this.AutoMap();
        }
    }
}
