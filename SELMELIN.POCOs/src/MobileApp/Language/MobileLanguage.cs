using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MobileApp.Language
{
    /// <summary>
    /// Language the mobile app is offered in (sys_mobile_language).
    /// </summary>
    public class MobileLanguage : IObjectWithState
    {
        [Key]
        public int language_id { get; set; }
        public string language_code { get; set; }
        public string language_title { get; set; }
        public bool is_active { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public MobileLanguage() { }

        public MobileLanguage(MobileLanguageDetail data)
        {
            this.language_id = data.language_id;
            this.language_code = data.language_code;
            this.language_title = data.language_title;
            this.is_active = data.is_active;
        }
    }

    public class MobileLanguageDetail
    {
        public int language_id { get; set; }
        public string language_code { get; set; }
        public string language_title { get; set; }
        public bool is_active { get; set; }

        public MobileLanguageDetail() { }

        public MobileLanguageDetail(MobileLanguage data)
        {
            this.language_id = data.language_id;
            this.language_code = data.language_code;
            this.language_title = data.language_title;
            this.is_active = data.is_active;
        }
    }

    /// <summary>
    /// One translated text sent to the app: the static text code, its wording and its language.
    /// </summary>
    public class MobleLanaguageTranslationKeyValueDetailDTO
    {
        public string key { get; set; }
        public string value { get; set; }
        public int language_id { get; set; }
    }

    /// <summary>
    /// The translated texts of one language, as sent to the app.
    /// </summary>
    public class MobileLanguageTranslationDetailDTO
    {
        public int language_id { get; set; }
        public string language_code { get; set; }
        public List<MobleLanaguageTranslationKeyValueDetailDTO> language_detail { get; set; }
    }
}
