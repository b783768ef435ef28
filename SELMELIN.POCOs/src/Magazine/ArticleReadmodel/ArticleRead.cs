/*
 * Stored read marker for an article per person, with audit dates that may be null and a
 * soft-delete flag. The constructor copies every field from an ArticleReadDetail, and
 * ArticleReadDetail has the mirror constructor, so the two convert either way and keep every
 * value.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.ArticleReadmodel
{
    public class ArticleRead : IObjectWithState
    {
        [Key]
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
        #region IObjectWithState
        /// <summary>
        /// State is neither set by the constructor nor mapped by AutoMapper.
        /// </summary>
        [IgnoreMap]
        public State State
        {
            get;
            set;
        }
        public ArticleRead() { }
        /// <summary>
        /// Copies all ten fields, including id, so the result refers to the same record. A null
        /// data throws NullReferenceException.
        /// </summary>
        public ArticleRead(ArticleReadDetail data)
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
}
