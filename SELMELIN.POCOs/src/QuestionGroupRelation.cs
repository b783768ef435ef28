/*
 * Links a questionnaire question to a question group within one questionnaire through three
 * integer ids, with no behaviour of its own.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using Binarytree.Data.Extenders;


namespace SELMELIN.POCOs
{
    public class QuestionGroupRelation
    {
        public int questionnaire_question_id { get; set; }
        public int questionnaire_id { get; set; }
        public int question_group_id { get; set; }
    }

}
