/*
 * Describes a questionnaire answer header tied to a point of interest. It maps that header onto
 * the company_poi_answer_header_view entity with one Map call per property, followed by AutoMap.
 */
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs
{
    public  class CompanyPoiAnswerHeader
    {
        public int questionnaire_id { get; set; }
        public string title { get; set; }
        public int answer_id { get; set; }
        public string person_answered { get; set; }
        public DateTime create_date { get; set; }
        public DateTime date_finished { get; set; }
        public bool finished { get; set; }
        public int company_poi_id { get; set; }
        public bool is_deleted { get; set; }
    }

    public class CompanyPoiAnswerHeaderViewMap : EntityMap<CompanyPoiAnswerHeader>
    {
        public CompanyPoiAnswerHeaderViewMap()
        {
            EntityName = "company_poi_answer_header_view";

            Map(f => f.questionnaire_id);
            Map(f => f.title);
            Map(f => f.answer_id);
            Map(f => f.person_answered);
            Map(f => f.create_date);
            Map(f => f.date_finished);
            Map(f => f.finished);
            // Only this property gets an explicit column name: company_poi_id is read from the
            // poi_id column. Renaming either side means keeping this pair in step.
            Map(f => f.company_poi_id).Column("poi_id");
            Map(f => f.is_deleted);

            AutoMap();
        }
    }
}
