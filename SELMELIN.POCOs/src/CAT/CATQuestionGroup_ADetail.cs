/*
 * Detail copy of a question group. The constructor copies all nine fields one to one from a
 * QuestionGroup_A, and QuestionGroup_A has the matching reverse constructor, so converting back
 * and forth keeps every field except the entity's State. A null argument throws
 * NullReferenceException.
 */
using System;
using BTInfra.Data;

namespace SELMELIN.POCOs.CAT
{
    public class CATQuestionGroup_ADetail
    {
        public int id { get; set; }
        public string title { get; set; }
        public int titleoption { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public CATQuestionGroup_ADetail() { }

        public CATQuestionGroup_ADetail(QuestionGroup_A data)
        {
            this.id = data.id;
            this.title = data.title;
            this.titleoption = data.titleoption;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
