/*
 * Defines company-owned question template categories described by free text, with a map to
 * questionnaire_question_template_category and a Knockout object for editing them. The map keeps
 * the key read-only and orders it descending. The Knockout side requires a description and shows
 * the creation and update dates read-only. Those dates are formatted with moment as day/month/year
 * before AutoMap fills in the remaining fields.
 */
using Binarytree.Data.Mapping;
using Newtonsoft.Json;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class QuestionnaireQuestionTemplateCategory
    {
        [PrimaryKey]
        public int questionnaire_question_template_category_id { get; set; }
        public string description { get; set; }
        public int create_user { get; set; }
        public System.DateTime create_date { get; set; }
        public int last_user { get; set; }
        public System.DateTime last_update { get; set; }
        public int company_id { get; set; }
    }

    public class QuestionnaireQuestionTemplateCategoryMap : EntityMap<QuestionnaireQuestionTemplateCategory>
    {
        public QuestionnaireQuestionTemplateCategoryMap()
        {
            EntityName = "questionnaire_question_template_category";

            //PK
            Map(f => f.questionnaire_question_template_category_id)
                .Column("questionnaire_question_template_category_id")
                .Key()
                .ReadOnly()
                .OrderBy(Binarytree.Data.Enums.dbSortDirection.Desc);

            //props
            Map(f => f.description).Column("description");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");

            AutoMap();
        }
    }


    public class QuestionnaireQuestionTemplateCategoryKo : KoObject<QuestionnaireQuestionTemplateCategory>
    {
        public QuestionnaireQuestionTemplateCategoryKo()
        {
            ObjectName = "QuestionnaireQuestionTemplateCategory";
            Map(f => f.description).Required();
            // The format text is a moment expression around the #Data# token; 'DD/MM/YYYY' gives
            // two-digit day and month and a four-digit year joined by slashes, and last_update
            // repeats the same pattern, so a change to one should be mirrored.
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            AutoMap();
        }
    }
}
