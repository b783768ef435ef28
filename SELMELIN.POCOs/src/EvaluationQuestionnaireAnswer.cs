/*
 * Holds one evaluation answer as posted: the questionnaire answer id, the ids of the chosen
 * choices and one free-text comment for the whole answer.
 */
using System.Collections.Generic;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using SELMELIN.POCOs;

namespace SELMELIN.POCOs
{
    public class EvaluationQuestionnaireAnswer
    {
        public int questionnaire_answer_id { get; set; }
        public List<int> selectedChoices { get; set; }
        public string answer_comments { get; set; }

    }
}
