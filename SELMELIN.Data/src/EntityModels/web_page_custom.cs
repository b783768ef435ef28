using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one custom version of a page in one language, with two content strings, a timestamp, a
    /// background colour, and an optional width and height that may be null.
    /// </summary>
    public class web_page_custom
    {
        public int custom_pageid { get; set; }
        public int page_id { get; set; }
        public string language_code { get; set; }
        public string page_content { get; set; }
        public System.DateTime timestamp { get; set; }
        public string page_content_selmelin { get; set; }
        public Nullable<int> width { get; set; }
        public Nullable<int> height { get; set; }
        public string background_color { get; set; }
    }
}
