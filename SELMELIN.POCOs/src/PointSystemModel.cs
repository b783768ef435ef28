/*
 * Working data for point-system scoring. The inputs are the answers with their questions, choices
 * and values, the question groups and the rules; the outputs are per-answer results and a final
 * list. The parameterless constructor leaves every list and the dictionary null. The
 * three-argument constructor keeps references to the caller's lists rather than copies, and starts
 * both result collections empty.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class PointSystemModel
    {
        public List<PointSystemQuestionAnswer> AnswersData { get; set; }
        public List<PointSystemQuestionnaireQuestionGroup> QuestionGroups { get; set; }
        public List<PointSystemRule> Rules { get; set; }
        
        public Dictionary<int, Tuple<int, List<PointSystemResult>>> Results { get; set; }
        public List<PointSystemResult> FinalResults { get; set; }

        public PointSystemModel() { }
        public PointSystemModel(List<PointSystemQuestionAnswer> answData, List<PointSystemQuestionnaireQuestionGroup> questGroups, List<PointSystemRule> rules)
        {
            AnswersData = answData;
            QuestionGroups = questGroups;
            Rules = rules;
            Results = new Dictionary<int, Tuple<int, List<PointSystemResult>>>();//Key: Answer ID | Value: EvaluationID = Item1, Results = Item2
            FinalResults = new List<PointSystemResult>();
        }
    }

    public class PointSystemQuestionAnswer
    {
        public QuestionnaireQuestion Question { get; set; }
        public List<QuestionnaireQuestionChoice> Choices { get; set; }
        public List<QuestionnaireQuestionAnswerValue> AnswerValues { get; set; }
    }

    /// <summary>
    /// Per-group tally: questions_count and max_points describe the group, points is an int and
    /// percent a decimal figure for it, and used_only_for_rule_condition flags groups that exist
    /// only to feed rule conditions.
    /// </summary>
    public class PointSystemQuestionnaireQuestionGroup
    {
        public int question_group_id { get; set; }
        public int questions_count { get; set; }
        public int max_points { get; set; }

        public int points { get; set; }
        public decimal percent { get; set; }
        public bool used_only_for_rule_condition { get; set; }
    }

    public class PointSystemResult
    {
        public int questionnaire_question_id { get; set; }
        public int given_points { get; set; }
    }
}
