/*
 * Bundles everything about one questionnaire in a single object: the header, its sections,
 * questions, relations, question groups, point-system rules and the ids of related teams. Every
 * list stays null until assigned.
 */
using System.Collections.Generic;
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class FullQuestionnaireDTO
    {
        public List<int> RelatedTeamsIDs { get; set; }
        public Questionnaire Header { get; set; }
        public List<QuestionnaireSection> Sections { get; set; }
        public List<QuestionnaireQuestion> Questions { get; set; }
        public List<QuestionnaireRelation> Relations { get; set; }
        public List<QuestionnaireQuestionGroup> QuestionGroups { get; set; }
        public List<PointSystemRule> PointRules { get; set; }
    }
}
