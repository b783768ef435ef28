/*
 * Defines a question pool: the entity, its mapping to the questionnaire_pool table, and its
 * Knockout view-model definition. The map stores every field except total_questions and the
 * validation state. The Knockout object formats the audit dates for display and adds a zero-padded
 * code built from the pool id.
 */
namespace SELMELIN.POCOs
{
    using System; 
    using Binarytree.Data.Enums;
    using Binarytree.Data.Mapping;
    using SELMELIN.POCOs.Helpers;
    using SELMELIN.POCOs.Knockout;
    using SELMELIN.Utilities;
    using System.Collections.Generic;

    public class QuestionnairePool
    {
        [PrimaryKey]
        public int questionnaire_pool_id { get; set; }

        /// <summary>
        /// The title is required under every validation type.
        /// </summary>
        [TranslationKey("QuestionnairePool.Title", "Title")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public string title { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int total_questions { get; set; }
        public decimal points { get; set; }

        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

        public List<CustomValidationResult> ValidationResults { get; set; }
        public bool IsValid { get; set; }

        public QuestionnairePool() { }
    }

    public class QuestionnairePoolMap : EntityMap<QuestionnairePool>
    {
        public QuestionnairePoolMap()
        {
            EntityName = "questionnaire_pool";

            // The key is read-only to the mapper, and lists are ordered by pool id, newest first.
            Map(f => f.questionnaire_pool_id).Column("questionnaire_pool_id").Key().ReadOnly().OrderBy(dbSortDirection.DESC, 0);
            Map(f => f.company_id).Column("company_id");
            Map(f => f.title).Column("title");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update"); 
            Map(f => f.points).Column("points");
            // total_questions and the validation fields have no column, so they are not loaded or
            // saved with the row.
            Map(f => f.total_questions).Ignore();
            Map(f => f.ValidationResults).Ignore();
            Map(f => f.IsValid).Ignore();

            AutoMap();
        }
        
    }

    public class QuestionnairePoolKo : KoObject<QuestionnairePool>
    {
        public QuestionnairePoolKo()
        {
            ObjectName = "QuestionnairePool"; 
            // The audit dates are read-only on the client and shown as day/month/year through
            // moment.
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
 
            // Left-pads the id with zeros to 12 characters: id 42 takes 10 zeros from the 12-zero
            // literal and gives 000000000042.
            Extends = @" self.questionnaire_code = ko.computed(function () {
                            return ""000000000000"".substr(0, ""000000000000"".toString().length - self.questionnaire_pool_id().toString().length) + self.questionnaire_pool_id().toString();
                         });
                       ";

            AutoMap();
        }

    }

    
}
