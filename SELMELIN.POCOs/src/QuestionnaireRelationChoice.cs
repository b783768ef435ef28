/*
 * Holds a relation choice, maps it to the questionnaire_related_question_choice table, and defines
 * a Knockout model in which the description is required. The requirement is declared through the
 * mapper and again in the client script, where it carries a translated message.
 */
namespace SELMELIN.POCOs
{
    using System;
    using SELMELIN.POCOs.Knockout;
    using Binarytree.Data.Mapping;

    public class QuestionnaireRelationChoice
    {
        public int questionnaire_relationship_choice_id { get; set; }
        public int questionnaire_relationship_id { get; set; }
        public int questionnaire_id { get; set; }
        public int company_id { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }

        public QuestionnaireRelationChoice() { }
    }

    public class QuestionnaireRelationChoiceMap : EntityMap<QuestionnaireRelationChoice>
    {
        public QuestionnaireRelationChoiceMap()
        {
            EntityName = "questionnaire_related_question_choice";

            // The choice id is the key and is read-only to the mapper.
            Map(f => f.questionnaire_relationship_choice_id).Column("questionnaire_relationship_choice_id").Key().ReadOnly();
            Map(f => f.questionnaire_relationship_id).Column("questionnaire_relationship_id");
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update"); 
            AutoMap();
        }
    }

    public class QuestionnaireRelationChoiceKo : KoObject<QuestionnaireRelationChoice>
    {
        public QuestionnaireRelationChoiceKo()
        {
            ObjectName = "QuestionnaireRelationChoice";

            Map(f => f.description).Required();

            // Redefines description as an observable with a required rule. Its message comes from
            // roollglobal.getTranslation, with the same English text passed twice.
            Extends = @"

            self.description = ko.observable(Data.description).extend({required:{
                        message: roollglobal.getTranslation(""This field is required"", ""This field is required""),
            }});

            ";

            AutoMap();
        }
    }
}
