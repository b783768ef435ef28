namespace SELMELIN.Utilities
{
    /// <summary>
    /// Fixed code lists that the data layer compares stored numbers with.
    /// </summary>
    public static class PArrays
    {
        /// <summary>
        /// Answer types, by the question_type codes a question's answer takes over as
        /// answer_type_id (steps of 10, as SELMELIN.POCOs.QuestionType: 20 text, 30 check boxes,
        /// 40 radio buttons, 50 date, 60 yes/no, 70 number, 100 multi-choice select, 140 matrix).
        /// The types that have no code there follow on from 150.
        /// </summary>
        public static class pAnswerTypes
        {
            public const int aShortText = 20;
            public const int aCheckbox = 30;
            public const int aRadioButton = 40;
            public const int aDate = 50;
            public const int aYesNo = 60;
            public const int aNumber = 70;
            public const int aMultiChoiceSelect = 100;
            public const int aMatrix = 140;
            public const int aLongText = 150;
            public const int aDecimal = 160;
            public const int aMultiYesNo = 170;
            public const int aLikert5 = 180;
            public const int aLikert7 = 190;
        }

        /// <summary>
        /// company_task.status codes (SELMELIN.POCOs.Enums.TaskStatus: 60 pending review,
        /// 70 resolved).
        /// </summary>
        public static class TaskStatuses
        {
            public const int ToReview = 60;
            public const int Completed = 70;
        }
    }
}
