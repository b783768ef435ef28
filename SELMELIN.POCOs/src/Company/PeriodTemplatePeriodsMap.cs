/*
 * Maps PeriodTemplatePeriods onto the table score_period_template_periods. It pairs each listed
 * property with a column of the same name, marks period_id as key and read-only, and then calls
 * AutoMap(). Its template_id column has the same name as the key column of score_period_template
 * in PeriodTemplateMap.
 */
namespace SELMELIN.POCOs.Company
{
    using Binarytree.Data.Mapping;

    using Binarytree.Data;
    using Binarytree.Data.Enums;
    using Binarytree.Data.Extenders;


    public class PeriodTemplatePeriodsMap : EntityMap<PeriodTemplatePeriods> 
    {
        public PeriodTemplatePeriodsMap()
        {
            this.EntityName = "score_period_template_periods";            

            this.Map (f => f.period_id).Column("period_id").Key().ReadOnly();
            this.Map (f => f.template_id).Column("template_id");
            this.Map (f => f.code).Column("code");
            this.Map (f => f.description).Column("description");
            this.Map (f => f.start_date).Column("start_date");
            this.Map (f => f.end_date).Column("end_date");

            this.Map (f => f.create_user).Column("create_user");
            this.Map (f => f.create_datetime).Column("create_datetime");
            this.Map (f => f.last_user).Column("last_user");
            this.Map (f => f.last_updatetime).Column("last_updatetime");

            this.AutoMap();
        }
    }
}
