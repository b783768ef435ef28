/*
 * Holds one company's display and format preferences, each as an int: unit of measure, currency,
 * date and number format, language and time zone. It also holds two QR expiry values named in
 * minutes.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_settings
    {
        public int company_id { get; set; }
        public int uom { get; set; }
        public int currency { get; set; }
        public int dateformat { get; set; }
        public int numberformat { get; set; }
        public int language { get; set; }
        public int timezone { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        /// <summary>
        /// Both QR fields are plain ints; no range is enforced here.
        /// </summary>
        public int qr_expire_minutes { get; set; }
        public int qr_expire_usage_minutes { get; set; }
    }
}
