namespace SELMELIN.POCOs.Extenders
{
    /// <summary>
    /// Answer types of relation questions, by the question_type codes of questionnaire_related_question
    /// (10 label, 20 text, 30 multi select, 40 dropdown, 50 date, 60 boolean, 70 rating, 80 date
    /// range, 90 integer range, 100 an integer per choice, 110 POI select, 120 and 130 employee
    /// select). QuestionnaireRelationAnswer.UpdateStatus tells from them which detail field holds
    /// the answer.
    /// </summary>
    public enum QuestionaryAnswerType
    {
        LABEL = 10,
        TEXT = 20,
        MULTIPLE_CHOICE = 30,
        SINGLE_CHOICE = 40,
        DATE = 50,
        BOOL = 60,
        RATING = 70,
        MONTH = 80,
        QUESTION_NUMERICALRANGE = 90,
        INTEGER = 100,
        QUESTION_CHECKBOXLIST = 110,
        QUESTION_SCORE_QUESTION = 120,
        QUESTION_DROPDOWN = 130
    }
}
