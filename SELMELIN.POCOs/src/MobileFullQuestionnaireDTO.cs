/*
 * Bundles a questionnaire's header, sections and questions as mobile DTOs, without
 * FullQuestionnaireDTO's relations, question groups, point rules or team ids.
 */
using System.Collections.Generic;
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Reduced questionnaire sent to mobile clients.
    /// </summary>
    public class MobileFullQuestionnaireDTO
    {
        public MobileQuestionnaireDTO Header { get; set; }
        /// <summary>
        /// No constructor fills these lists, so they stay null until set.
        /// </summary>
        public List<MobileQuestionnaireSectionDTO> Sections { get; set; }
        public List<MobileQuestionnaireQuestionDTO> Questions { get; set; }
    }
}
