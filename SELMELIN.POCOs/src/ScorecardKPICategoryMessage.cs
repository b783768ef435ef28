/*
 * Holds a message tied to a KPI category and to a decimal range from limitfrom to limitto, stored
 * in score_scorecard_kpi_categories_message. It derives from SelmelinBaseEntity, which supplies
 * the company id and the create and last-update user and date members that the map binds.
 * ScorecardKPICategoryMessageKo exposes the class as a KoObject.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class ScorecardKPICategoryMessage:SelmelinBaseEntity
    {
        [PrimaryKey]
        public int message_id
        {
            get;
            set;
        }
        public int category_id
        {
            get;
            set;
        }
        /// <summary>
        /// limitfrom and limitto are stored as given; nothing in this class orders them or compares
        /// them with other messages for the same category.
        /// </summary>
        public decimal limitfrom
        {
            get;
            set;
        }
        public decimal limitto
        {
            get;
            set;
        }
        public string message
        {
            get;
            set;
        }
 
    }

    public class ScorecardKPICategoryMessageMap : EntityMap<ScorecardKPICategoryMessage>
    {
        public ScorecardKPICategoryMessageMap()
        {
            EntityName = "score_scorecard_kpi_categories_message";

            Map(f => f.message_id).Column("message_id").Key().ReadOnly().OrderBy();

            Map(f => f.category_id).Column("category_id");

            Map(f => f.limitfrom).Column("limitfrom");

            Map(f => f.limitto).Column("limitto");

            Map(f => f.message).Column("message");

            Map(f => f.company_id).Column("company_id");

            Map(f => f.create_date).Column("create_date");

            Map(f => f.create_user).Column("create_user");

            Map(f => f.last_update).Column("last_update");

            Map(f => f.last_user).Column("last_user");

            // create_time and last_time come from the base class and are marked Ignore, so only
            // the date members are bound to columns.
            Map(f => f.create_time).Ignore();

            Map(f => f.last_time).Ignore();

            AutoMap();
        }
    }

    public class ScorecardKPICategoryMessageKo : KoObject<ScorecardKPICategoryMessage>
    {
        public ScorecardKPICategoryMessageKo()
        {
            ObjectName = "ScorecardKPICategoryMessage";

            AutoMap();
        }
    }
}
