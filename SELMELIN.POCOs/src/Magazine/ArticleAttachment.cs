using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Uploaded file stored for an article (mag_article_attachment). The file bytes are kept in
    /// file_data; flag tells which image of the article it is.
    /// </summary>
    public class ArticleAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int article_id { get; set; }
        public string file_extension { get; set; }
        public byte[] file_data { get; set; }
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int flag { get; set; }

        [IgnoreMap]
        public State State { get; set; }
        public ArticleAttachment() { }
    }

    /// <summary>
    /// Result of an article image upload; Success and Message report the outcome to the caller.
    /// </summary>
    public class ArticleImage
    {
        public int AttachmentId { get; set; }
        public string Image { get; set; }
        public string Message { get; set; }
        public bool Success { get; set; }
    }
}
