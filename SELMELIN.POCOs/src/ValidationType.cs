namespace SELMELIN.POCOs
{
    /// <summary>
    /// The different types of the QuestionnaireTemplateValidation entity
    /// <para>
    /// - Always = Every time the user changes the answer and the question has a pool of validations. 
    /// <br>
    /// - Save = When clicking the save button.
    /// <br>
    /// - Publish = When clicking the publish button. (This one is used in the editing of a questionnaire)
    /// </summary>
    public enum ValidationType
    {
        /// <summary>
        /// Not set: a rule with None applies whatever type of validation is asked for
        /// </summary>
        None = 0,
        /// <summary>
        /// Every time the user changes the answer
        /// </summary>
        Always = 100,
        /// <summary>
        /// When saving a questionnaire 
        /// </summary>
        Save = 200,

        /// <summary>
        /// When publishing a questionnaire
        /// <para>This is used in edit</para>
        Publish = 300,
        UI_Validation = 400, Hint_Rule_ValidationType = 500, Schedule = 600,
        QuestionnaireValidation = 700, QuestionnaireCategory = 800, ListOfQuestionnaireCategory = 900, Full = 1000, Questionnaire = 1100, WithPolicies = 1200,
        Distribution = 1300
    }
}
