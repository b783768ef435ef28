/*
 * Reads questionnaire sections through the questionnaire_section_view entity, keeping
 * QuestionnaireSection's properties except number and sectionCode, which are left out of the
 * mapping.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs {
    public class QuestionnaireSectionDTO : QuestionnaireSection {
        public QuestionnaireSectionDTO() {

        }
    }

    public class QuestionnaireSectionDTOMap : EntityMap<QuestionnaireSectionDTO> {
        public QuestionnaireSectionDTOMap() {
            EntityName = "questionnaire_section_view";

            Map(f => f.number).Ignore();
            Map(f => f.sectionCode).Ignore();

            AutoMap();
        }
    }
}
