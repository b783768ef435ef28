/*
 * Models one translation of a static app text in two shapes. LanguageKeyValue is the stored row
 * with a key and State, and LanguageKeyValueDetail is a plain copy that also carries the
 * language's code and title. The two constructors copy the eleven shared columns in each
 * direction, so the language fields never come from the row or go into it.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MobileApp.Language
{
    /// <summary>
    /// Translation of one static text of the mobile app into one language (mobile_app_language_key_value).
    /// </summary>
    public class LanguageKeyValue : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        /// <summary>
        /// Together with language_id this picks one static text in one language; nothing here stops
        /// two rows for the same pair.
        /// </summary>
        public int mobile_app_language_static_text_id { get; set; }
        public int language_id { get; set; }
        public string value { get; set; }
        public bool is_used { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        /// <summary>
        /// IgnoreMap keeps AutoMapper off State, and the constructor below leaves it at its
        /// default.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Restates the parameterless constructor removed by declaring the copy constructor.
        /// </summary>
        public LanguageKeyValue() { }

        /// <summary>
        /// Copies the eleven columns, and language_code and language_title are dropped. A null data
        /// throws NullReferenceException.
        /// </summary>
        public LanguageKeyValue(LanguageKeyValueDetail data)
        {
            this.id = data.id;
            this.mobile_app_language_static_text_id = data.mobile_app_language_static_text_id;
            this.language_id = data.language_id;
            this.value = data.value;
            this.is_used = data.is_used;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    public class LanguageKeyValueDetail
    {
        public int id { get; set; }
        public int mobile_app_language_static_text_id { get; set; }
        public int language_id { get; set; }
        public string value { get; set; }
        public bool is_used { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// Not columns of the row: the constructor from LanguageKeyValue leaves both null, so a
        /// caller must fill them.
        /// </summary>
        public string language_code { get; set; }
        public string language_title { get; set; }

        public LanguageKeyValueDetail() { }

        public LanguageKeyValueDetail(LanguageKeyValue data)
        {
            this.id = data.id;
            this.mobile_app_language_static_text_id = data.mobile_app_language_static_text_id;
            this.language_id = data.language_id;
            this.value = data.value;
            this.is_used = data.is_used;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
