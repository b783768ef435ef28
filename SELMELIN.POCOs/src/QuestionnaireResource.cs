/*
 * Represents a file attached to a questionnaire, stored as raw bytes with its name and extension
 * kept apart. It maps the file to the questionnaire_resource entity, naming each column
 * explicitly, with resource_id as the read-only key.
 */
using System;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs{
    public class QuestionnaireResource {

        public int resource_id { get; set; }
        public int questionnaire_id { get; set; }
        public string file_name { get; set; }
        public byte[] file_data { get; set; }
        public string file_extension { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

        public QuestionnaireResource() { }

        /// <summary>
        /// Builds a resource from an uploaded file; the key, audit and company fields stay at their
        /// defaults. A null file name throws on LastIndexOf.
        /// </summary>
        public QuestionnaireResource(byte[] fileData, string fileNameWithExtension, int questionnaireID) {
            this.file_data = fileData;
            // Splits at the last dot, so "report.v2.pdf" gives name "report.v2" and extension
            // "pdf", "readme" gives name "readme" and an empty extension, and ".env" gives an
            // empty name with extension "env".
            var dotIndex = fileNameWithExtension.LastIndexOf('.');
            this.file_name = dotIndex >= 0 ? fileNameWithExtension.Substring(0, dotIndex) : fileNameWithExtension;
            this.file_extension = dotIndex >= 0 ? fileNameWithExtension.Substring(dotIndex + 1) : String.Empty;
            this.questionnaire_id = questionnaireID;
        }

    }

    public class QuestionnaireResourceMap : EntityMap<QuestionnaireResource>{
	
	    public QuestionnaireResourceMap() {
		    EntityName = "questionnaire_resource";
		    Map(f => f.resource_id).Column("resource_id").Key().ReadOnly();
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.file_name).Column("file_name");
            Map(f => f.file_data).Column("file_data");
            Map(f => f.file_extension).Column("file_extension");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            AutoMap();
	    }	
    }
}
