namespace SELMELIN.POCOs.Extenders
{
    /// <summary>
    /// Relation question types whose settings are checked on publish: the choice types (30, 40,
    /// 100), which take manual choices or a master list, and the range types (70, 90), which take
    /// range_from, range_to and range_step.
    /// </summary>
    public enum QuestionaryRelationType
    {
        QUESTIONS_CHECKBOXLIST = 30,
        QUESTIONS_DROPDOWN = 40,
        QUESTION_RATING = 70,
        QUESTION_NUMERICALRANGE = 90,
        QUESTION_RADIOBUTTONLIST = 100
    }
}
