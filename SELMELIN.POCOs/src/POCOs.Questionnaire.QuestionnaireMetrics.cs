/*
 * Defines three small result objects that each pair one questionnaire entity (a section, a
 * question or a relation) with a RequestSuccess flag.
 */
using System.Collections.Generic;

using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

using Binarytree.Data;
using System.ComponentModel.DataAnnotations;
using SELMELIN.Utilities.Reporting;
using Binarytree.Data.Enums;
using AutoMapper;

namespace SELMELIN.POCOs
{
    public class SectionCompletedDTO
    {
        public QuestionnaireSection Section { get; set; }
        /// <summary>
        /// Only the section result carries a list of questions alongside its entity, kept apart
        /// from Section itself.
        /// </summary>
        public List<QuestionnaireQuestion> SectionFixedQuestions { get; set; }
        public bool RequestSuccess { get; set; }
    }

    public class QuestionCompleteDTO
    {
        public QuestionnaireQuestion Question { get; set; }
        public bool RequestSuccess { get; set; }
    }

    public class RelationCompleteDTO
    {
        public QuestionnaireRelation Relation { get; set; }
        public bool RequestSuccess { get; set; }
    }
}
