namespace SELMELIN.POCOs
{
    /// <summary>
    /// Answer types of questionnaire questions, by their question_type codes (10 label, 20 text,
    /// 30 multiple options, 40 single choice, 50 date, 60 boolean, 70 integer, 80 date range, 90
    /// integer range, 100 a number per choice, 110 rating, 120 likert, 130 time). Every type from
    /// 70 up except the date range stores its value in answer_integer.
    /// </summary>
    public enum QuestionnaireEnums
    {
        TYPE_LABEL = 10,
        TYPE_TEXT = 20,
        TYPE_MULTIPLE_OPTION = 30,
        TYPE_MULTIPLE_CHOICE = 40,
        TYPE_DATE = 50,
        TYPE_BOOLEAN = 60,
        TYPE_INTEGER = 70,
        TYPE_DATERANGE = 80,
        TYPE_RANGE = 90,
        TYPE_NUMBER = 100,
        TYPE_STARRATE = 110,
        TYPE_LIKERT = 120,
        TYPE_TIME = 130
    }
}
