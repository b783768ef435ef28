namespace SELMELIN.POCOs
{
    /// <summary>
    /// System entity of which to get an auto generated number.
    /// </summary>
    public enum SystemEntityType
    {
        /// <summary>
        /// Questionnaire (published version).
        /// </summary>
        Questionnaire = 10,
        /// <summary>
        /// Questionnaire Answer.
        /// </summary>
        QuestionnaireAnswer = 20,
        /// <summary>
        /// My TARGET store.
        /// </summary>
        MyTargetStore = 30,
        /// <summary>
        /// My TARGET employee.
        /// </summary>
        MyTargetEmployee = 40
    }
}
