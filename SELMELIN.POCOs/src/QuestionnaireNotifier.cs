/*
 * Ties a questionnaire to a target id per company with audit stamps, maps it to
 * questionnaire_notifier, and exposes it to Knockout under the name QuestionnaireNotifier through
 * AutoMap alone.
 */
using Binarytree.Data.Mapping;
using System;
using System.Data.Common;
using System.Linq.Expressions;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class QuestionnaireNotifier
    {
        public int table_id { get; set; }
        public int questionnaire_id { get; set; }
        public int target_id { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
    }

    public class QuestionnaireNotifierMap : EntityMap<QuestionnaireNotifier>
    {
        public QuestionnaireNotifierMap()
        {
            EntityName = "questionnaire_notifier";

            // table_id is mapped as a plain column without Key() or ReadOnly(), unlike the key
            // columns of the event and POI type maps, so this map marks no key.
            Map(f => f.table_id).Column("table_id");
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.target_id).Column("target_id");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");

            AutoMap();
        }
    }

    public class QuestionniareNotifierKo : KoObject<QuestionnaireNotifier>
    {
        public QuestionniareNotifierKo()
        {
            ObjectName = "QuestionnaireNotifier";
            AutoMap();
        }
    }
}
