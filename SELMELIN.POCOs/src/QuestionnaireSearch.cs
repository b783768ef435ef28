using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Search projection of a questionnaire header (table questionnaire): the columns a list of
    /// questionnaires shows, read only.
    /// </summary>
    public class QuestionnaireSearch
    {
        public int questionnaire_id { get; set; }
        public int company_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public int status { get; set; }
    }

    public class QuestionnaireSearchMap : EntityMap<QuestionnaireSearch>
    {
        public QuestionnaireSearchMap()
        {
            EntityName = "questionnaire";
            Map(f => f.questionnaire_id).Column("questionnaire_id").Key().ReadOnly().OrderBy(dbSortDirection.ASC);
            AutoMap();
        }
    }
}
