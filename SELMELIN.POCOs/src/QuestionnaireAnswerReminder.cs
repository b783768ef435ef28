/*
 * Describes a reminder row that ties a questionnaire answer to a company, store and person at a
 * reminder time. An entity map binds it to the questionnaire_answer_reminder table.
 */
using SELMELIN.POCOs.Helpers;
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs
{
    #region PocoClass
    public class QuestionnaireAnswerReminder
    {
        [PrimaryKey]
        public int reminder_id { get; set;}
        public int questionnaire_answer_id { get; set;}
        public int questionnaire_id { get; set;}
        public int company_id { get; set;}
        public int store_id { get; set;}
        public int person_id { get; set;}
        public DateTime reminder_date { get; set;}
    }
    #endregion

    #region Mapping
    public class QuestionnaireAnswerReminderMap: EntityMap<QuestionnaireAnswerReminder>
    {
        public QuestionnaireAnswerReminderMap()
        {
            EntityName = @"questionnaire_answer_reminder";
            // reminder_id is the key and read-only in the mapping, and results sort by it
            // descending, so the highest id comes first.
            Map(f => f.reminder_id).Column(@"reminder_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
            // Each remaining property maps to a column of the same name.
            Map(f => f.questionnaire_answer_id).Column(@"questionnaire_answer_id");
            Map(f => f.questionnaire_id).Column(@"questionnaire_id");
            Map(f => f.company_id).Column(@"company_id");
            Map(f => f.store_id).Column(@"store_id");
            Map(f => f.person_id).Column(@"person_id");
            Map(f => f.reminder_date).Column(@"reminder_date");
            AutoMap();
        }
    }
    #endregion
}
