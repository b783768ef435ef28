/*
 * Maps PeriodItemTemplates onto scn_period_item_templates, one column per property with the same
 * names. id is the only key and is flagged ReadOnly and OrderBy. State gets no Map call.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class PeriodItemTemplatesMap : EntityMap<PeriodItemTemplates>
    {
        public PeriodItemTemplatesMap()
        {
			EntityName = "scn_period_item_templates";
            
			Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
			Map(f => f.code).Column("code");
            Map(f => f.title).Column("title");
			Map(f => f.description).Column("description");
			Map(f => f.date_from).Column("date_from");
			Map(f => f.date_to).Column("date_to");
			// periods_quartals_templates_id is an ordinary column with no key flag, the same as
			// code, title and the two dates.
			Map(f => f.periods_quartals_templates_id).Column("periods_quartals_templates_id");
			Map(f => f.comment).Column("comment");
			Map(f => f.create_user).Column("create_user");
			Map(f => f.last_user).Column("last_user");
			Map(f => f.create_date).Column("create_date");
			Map(f => f.last_update).Column("last_update");
			Map(f => f.company_id).Column("company_id");
			Map(f => f.is_deleted).Column("is_deleted");

			AutoMap();
        }
    }
}
