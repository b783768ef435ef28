/*
 * Sets up the Knockout client object for subquestions: both audit dates are read-only and shown
 * through moment as day/month/year, and the rest is auto-mapped.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs {
    public class QuestionnaireQuestionSubquestionKo : KoObject<QuestionnaireQuestionSubquestion>{
	
	    public QuestionnaireQuestionSubquestionKo() {
		    ObjectName = "QuestionnaireQuestionSubquestion";

            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            
            AutoMap();
	    }	
    }


}
