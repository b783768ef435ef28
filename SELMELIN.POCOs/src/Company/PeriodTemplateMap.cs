/*
 * Defines the PeriodTemplate data class and its EntityMap. The map names the table
 * score_period_template and pairs each of the ten properties with a column of the same name.
 * template_id is marked as key and read-only. All ten columns are listed explicitly before
 * AutoMap() is called.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Company
{

    public class PeriodTemplate
    {
        public int template_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string comment { get; set; }

        public int create_user { get; set; }
        public System.DateTime create_datetime { get; set; }
        public int last_user { get; set; }
        public System.DateTime last_updatetime { get; set; }

        public bool active { get; set; }
    }

    public class PeriodTemplateMap : EntityMap<PeriodTemplate> 
    {
        public PeriodTemplateMap()
        {
            this.EntityName = "score_period_template";            

            // template_id is the only member given Key() and ReadOnly() in this map.
            this.Map (f => f.template_id).Column("template_id").Key().ReadOnly();
            this.Map (f => f.company_id).Column("company_id");
            this.Map (f => f.code).Column("code");
            this.Map (f => f.title).Column("title");

            this.Map (f => f.create_user).Column("create_user");
            this.Map (f => f.create_datetime).Column("create_datetime");
            this.Map (f => f.last_user).Column("last_user");
            this.Map (f => f.last_updatetime).Column("last_updatetime");
            this.Map (f => f.comment).Column("comment");

            this.Map (f => f.active).Column("active");

            this.AutoMap();
        }
    }
}
