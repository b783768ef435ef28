/*
 * Holds an e-receipt email template, with subject and content text, placeholder flags and audit
 * fields. Its map binds it to the e_receipt_email_templates table and declares template_id an
 * explicit read-only key. The explicit mapping covers only template_id, and AutoMap is called
 * after it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs
{
    public class ReceiptEmail
    {
        /// <summary>
        /// The key is declared twice: by this DataAnnotations attribute here, and again as Key and
        /// ReadOnly in ReceiptEmailMap.
        /// </summary>
        [Key]
        public int template_id { get; set; }
        public int type_id { get; set; }
        public string type_code { get; set; }
        public string description { get; set; }
        public string content { get; set; }
        public string subject { get; set; }
        /// <summary>
        /// Stored as plain flags; any placeholder substitution happens outside this file.
        /// </summary>
        public bool placeholder_subject_docnum { get; set; }
        public bool placeholder_content_docnum { get; set; }
        public bool placeholder_content_store { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
    }

    public class ReceiptEmailMap : EntityMap<ReceiptEmail>
    {
        public ReceiptEmailMap()
        {
            EntityName = "e_receipt_email_templates";
            Map(f => f.template_id).Column("template_id").Key().ReadOnly();
            AutoMap();
        }
    }
}
