using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Holds one pool header together with its questions, and fails validation whenever the
    /// question list is empty.
    /// </summary>
    public class QuestionnairePoolInfo : SelmelinBaseEntity
    {
        //Main questionnaire pool
        [ValidationMainItem]
        public QuestionnairePool Header { get; set; }

        //Questions
        [Helpers.TranslationKey("QuestionnairePoolInfo.Questions", "Questions")]
        [CustomListRequired(ValidationType = ValidationType.Always)]
        public List<QuestionnairePoolQuestion> Details { get; set; }

        //Helper field for deleting questions
        public List<int> DetailIdsToDelete { get; set; }

        //Helper field for import action
        public bool success { get; set; }
    }
}
