/*
 * Links a questionnaire resource to a usage id as one row of questionnaire_resource_usage, with
 * record_id as the read-only key.
 */
using System;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs{
    public class QuestionnaireResourceUsage {

        public int record_id { get; set; }
        public int usage_id { get; set; }
        public int resource_id { get; set; }
        public int questionnaire_id { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_date { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

    }

    public class QuestionnaireResourceUsageMap : EntityMap<QuestionnaireResourceUsage>{
	
	    public QuestionnaireResourceUsageMap() {
		    EntityName = "questionnaire_resource_usage";
		    Map(f => f.record_id).Column("record_id").Key().ReadOnly();
            // is_deleted is left out of the mapping; it is a client-side flag that the resource's
            // usage selector sets to mark saved rows for removal.
            Map(f => f.is_deleted).Ignore();
            AutoMap();
	    }	
    }
}
