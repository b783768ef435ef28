/*
 * Builds the Knockout view model definition for QuestionnaireQuestionAnswer, adding client-side
 * script that holds the answer's details and computes whether the answer is complete.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
	public class QuestionnaireQuestionAnswerKo : KoObject<QuestionnaireQuestionAnswer>
	{
		public QuestionnaireQuestionAnswerKo()
		{
			ObjectName = "QuestionnaireQuestionAnswer";
			Map(f => f.create_date).ReadOnly();			
			// last_update is read-only and is displayed through a moment expression as
			// day/month/year.
			Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
			// The script makes Details a deferred observable array and DetailIDsToDelete an empty
			// one, and computes answered from answer_type_id. Here blank text means empty or only
			// spaces, types 30 and 40 need at least one selected detail, and any thrown error
			// yields false.
			Extends = @"
            self.Details = ko.observableArray(Data.Details).extend({deferred:true});
            self.DetailIDsToDelete = ko.observableArray([]);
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
                    default:return true;
                 }
            }catch(err){return false;}
            },self);";

			// Types 110 to 140 fall to the script's default and count as answered on the client,
			// while the C# UpdateStatus checks them.
			AutoMap();
		}
	}
}
