/*
 * Describes a questionnaire related entity type, a coded lookup row scoped by company_id, together
 * with its table mapping and its Knockout view model. The view model defines code and description
 * as observables with a required rule. That rule only fires after a save has been attempted on
 * that row, or on the whole list through the parent's saveAllAttempt.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using System;
using Binarytree.Data.Enums;
using Binarytree.Data;
using SELMELIN.POCOs.Knockout;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class QuestionnaireRelatedEntityType
    {
        public int type_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

    }

    public class QuestionnaireRelatedEntityTypeMap : EntityMap<QuestionnaireRelatedEntityType>
    {

        public QuestionnaireRelatedEntityTypeMap()
        : base()
        {

            EntityName = "questionnaire_related_entity_type";
            Map(f => f.type_id).Column("type_id").Key().ReadOnly();
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
        }

    }

    public class QuestionnaireRelatedEntityKo : KoObject<QuestionnaireRelatedEntityType>
    {
        public QuestionnaireRelatedEntityKo() : base()
        {
            ObjectName = "QuestionnaireRelatedEntity";

            // rowSaveAttempt starts false, so a new blank row shows no errors until the user saves
            // it or parent.saveAllAttempt() turns true. Either one switches on both rules. The
            // script needs a parent object that exposes saveAllAttempt as an observable. The
            // doubled quotes inside this verbatim C# string become single double-quote characters
            // in the emitted JavaScript.
            Extends = @"
            self.rowSaveAttempt = ko.observable(false);
            self.code = ko.observable(Data.code).extend({required:{
                        message: roollglobal.getTranslation(""This field is required"", ""This field is required""),
                        onlyIf: function () {
                            return self.rowSaveAttempt() || parent.saveAllAttempt();
                        }
            }});
            self.description = ko.observable(Data.description).extend({required:{
                        message: roollglobal.getTranslation(""This field is required"", ""This field is required""),
                        onlyIf: function () {
                            return self.rowSaveAttempt() || parent.saveAllAttempt();
                        }
            }});";

            AutoMap();
        }
    }

}
