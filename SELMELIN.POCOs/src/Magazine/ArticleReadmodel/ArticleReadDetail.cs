/*
 * Plain copy of ArticleRead without State, plus ReadArticleDto, a small shape carrying the record,
 * person and article IDs. The constructor copies all ten fields, so converting an ArticleRead to a
 * detail and back keeps every value but leaves State unset.
 */
using System;

namespace SELMELIN.POCOs.Magazine.ArticleReadmodel
{
    public class ArticleReadDetail
    {
        public int id { get; set; }
        public int person_id { get; set; }
        public int article_id { get; set; }
        public bool is_read { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        #region Constructors

        public ArticleReadDetail() { }
        public ArticleReadDetail(ArticleRead data)
        {
            this.id = data.id;
            this.person_id = data.person_id;
            this.article_id = data.article_id;
            this.is_read = data.is_read;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
        #endregion
    }
    public class ReadArticleDto
    {
        public int id { get; set; }
        public int person_id { get; set; }
        public int article_id { get; set; }
    }
}
