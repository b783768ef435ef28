/*
 * Carries one company record as plain properties with no mapping logic. It holds identity and
 * naming fields, a parent_id that points at another company id, verification and audit stamps, and
 * public profile links.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company
    {
        public int company_id { get; set; }
        public string code { get; set; }
        public string branch { get; set; }
        public int parent_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string uid { get; set; }
        public string comments { get; set; }
        public int primeaddress { get; set; }
        /// <summary>
        /// Creation and verification each keep the date and the time of day apart, as a DateTime
        /// and a TimeSpan.
        /// </summary>
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        /// <summary>
        /// verified and active are ints, not bools, so any integer can be stored in them; is_public
        /// is the bool flag.
        /// </summary>
        public int verified { get; set; }
        public DateTime verified_date { get; set; }
        public TimeSpan verified_time { get; set; }
        public string verified_username { get; set; }
        public int active { get; set; }
        public int country_id { get; set; }
        /// <summary>
        /// create_user and last_user hold int ids here, while several sibling models keep their
        /// user fields as strings.
        /// </summary>
        public int create_user { get; set; }
        public int industry { get; set; }
        public string preferred_lang { get; set; }
        public bool is_public { get; set; }
        public int primary_contact { get; set; }
        public string website_url { get; set; }
        public string facebook_link { get; set; }
        public string twitter_link { get; set; }
        public string linkedin_link { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public string default_expense_title { get; set; }
    }
}
