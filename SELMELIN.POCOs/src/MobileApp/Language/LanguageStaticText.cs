/*
 * Models a static text of the app as a stored row, LanguageStaticText, and a plain copy,
 * LanguageStaticTextDetail, that can also hold the text's translations. The constructors copy the
 * nine shared columns each way, and the translation list exists only on the detail.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MobileApp.Language
{
    /// <summary>
    /// Static text of the mobile app, by code, with its default wording (mobile_app_language_static_text).
    /// </summary>
    public class LanguageStaticText : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Restates the parameterless constructor lost when the copy constructor is declared.
        /// </summary>
        public LanguageStaticText() { }

        /// <summary>
        /// Copies the nine columns. LanguageDetail is not carried over, so translations on a detail
        /// do not reach this row. A null data throws NullReferenceException.
        /// </summary>
        public LanguageStaticText(LanguageStaticTextDetail data)
        {
            this.id = data.id;
            this.code = data.code;
            this.name = data.name;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    public class LanguageStaticTextDetail
    {
        public int id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// Left null by both constructors, so code that walks it must assign it first or check for
        /// null.
        /// </summary>
        public List<LanguageKeyValueDetail> LanguageDetail { get; set; }

        public LanguageStaticTextDetail() { }

        /// <summary>
        /// Copies the nine columns back, with LanguageDetail still null.
        /// </summary>
        public LanguageStaticTextDetail(LanguageStaticText data)
        {
            this.id = data.id;
            this.code = data.code;
            this.name = data.name;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
