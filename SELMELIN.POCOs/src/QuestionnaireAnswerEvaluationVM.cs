/*
 * Pairs a questionnaire definition with one answer record and optional dropdown selections for the
 * evaluation screen.
 */
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using SELMELIN.POCOs;

namespace SELMELIN.POCOs
{
    public class QuestionnaireAnswerEvaluationVM
    {
        public QuestionnaireAE Questionnaire { get; set; }
        public QuestionnaireAnswerAE QuestionnaireAnswer { get; set; }
        public DropdownSelectionsHelper DropdownSelections { get; set; }

        /// <summary>
        /// Leaves all three properties null.
        /// </summary>
        public QuestionnaireAnswerEvaluationVM() { }

        /// <summary>
        /// Sets the questionnaire and the answer; DropdownSelections stays null until it is
        /// assigned.
        /// </summary>
        public QuestionnaireAnswerEvaluationVM(QuestionnaireAE quest, QuestionnaireAnswerAE answ)
        {
            this.Questionnaire = quest;
            this.QuestionnaireAnswer = answ;
        }
    }
}
