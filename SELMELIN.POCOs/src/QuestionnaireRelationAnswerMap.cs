/*
 * Maps a relation answer to the questionnaire_related_question_answer table and defines its
 * Knockout view model. The view model makes the answer's detail values observable and computes
 * answered on the client from answer_type_id and those details. Details, the ids to delete and the
 * validation results are ignored by the table mapping.
 */
namespace SELMELIN.POCOs
{
    using Binarytree.Data;
    using Binarytree.Data.Enums;
    using Binarytree.Data.Mapping;
    using SELMELIN.POCOs.Knockout;
    using SELMELIN.Utilities;


    public class QuestionnaireRelationAnswerMap : EntityMap<QuestionnaireRelationAnswer>
    {
          
        public QuestionnaireRelationAnswerMap()
        {
            EntityName = "questionnaire_related_question_answer";

            Map(f => f.questionnaire_relation_answer_id).Column("questionnaire_relation_answer_id").Key().ReadOnly();
            Map(f => f.questionnaire_answer_id).Column("questionnaire_answer_id");
            Map(f => f.questionnaire_relation_id).Column("questionnaire_relation_id");
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.store_id).Column("store_id");
            Map(f => f.person_id).Column("person_id");
            Map(f => f.answer_type_id).Column("answer_type_id");
            Map(f => f.answered).Column("answered");
            Map(f => f.confirmed).Column("confirmed");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            // The detail values and the list of detail ids to delete exist only on the object.
            // They are not loaded or saved with this row.
            Map(f => f.Details).Ignore();
            Map(f => f.ValidationResults).Ignore();            
            Map(f => f.DetailIDsToDelete).Ignore();
            
            AutoMap();
        }

    }

    public class QuestionnaireRelationAnswerKo : KoObject<QuestionnaireRelationAnswer>
    {
        public QuestionnaireRelationAnswerKo()
        {
            ObjectName = "QuestionnaireRelationshipAnswer";

            // Details and DetailIDsToDelete are deferred observable arrays. answered is recomputed
            // whenever the type or a detail changes. Type 10 and any unlisted type count as
            // answered. Type 20 needs every detail to have non-blank text. Types 30, 40, 110, 120
            // and 130 need at least one selected detail. Types 50 and 80 need a date on every
            // detail, 60 a boolean, and 70 and 90 an integer, so an empty detail list passes for
            // those types. Type 100 also needs at least one detail. Any exception, such as a
            // missing observable, yields false.
            Extends = @"
            self.Details = ko.observableArray(Data.Details).extend({deferred:true});
            self.DetailIDsToDelete = ko.observableArray(Data.DetailIDsToDelete).extend({deferred:true});
            self.ValidationResults = ko.observableArray(Data.ValidationResults);
            self.answered = ko.computed(function(){
            try{
                switch(self.answer_type_id()){
                    case 10: return true;
                    case 20: return self.Details().filter(function(d){return !d.answer_text() || (d.answer_text()).match(/^ *$/) != null}).length == 0;
                    case 30: case 40: return self.Details().length > 0 && self.Details().filter(function(d){return d.answer_selected();}).length > 0  ;
                    case 50: return self.Details().filter(function(d){return d.answer_date() == null;}).length == 0;
                    case 60: return self.Details().filter(function(d){return d.answer_boolean() == null;}).length == 0;
                    case 70: return self.Details().filter(function(d){return d.answer_integer() == null;}).length == 0;
                    case 80: return self.Details().filter(function(d){return d.answer_date()==null;}).length == 0;
                    case 90: return self.Details().filter(function(d){return d.answer_integer()==null;}).length == 0;
                    case 100: return self.Details().length > 0 && self.Details().filter(function(d){return d.answer_integer()==null;}).length == 0;
                    case 110: return  self.Details().length > 0 && self.Details().filter(function(d){return d.answer_selected();}).length > 0  ;
                    case 120: return self.Details().length > 0 && self.Details().filter(function(d){return d.answer_selected();}).length > 0  ;
                    case 130: return self.Details().length > 0 && self.Details().filter(function(d){return d.answer_selected();}).length > 0  ;
                    default:return true;
                 }
            }catch(err){return false;}
            },self);";

            AutoMap();
        }
    }


    

}
