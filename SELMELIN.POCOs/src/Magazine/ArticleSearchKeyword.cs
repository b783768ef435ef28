/*
 * Stores one link between an article and a search keyword, scoped by company_id and carrying an
 * is_deleted flag.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Link row joining an article to a search keyword.
    /// </summary>
    public class ArticleSearchKeyword : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int article_id { get; set; }
        public int search_keyword_id { get; set; }
        /// <summary>
        /// The audit dates are nullable here, unlike the int user columns, which read as 0 when
        /// unset.
        /// </summary>
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public State State { get; set; }
    }
}
