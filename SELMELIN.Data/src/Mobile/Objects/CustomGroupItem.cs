/*
 * Entry of a custom group with its group id, the group text in groupStr, a code, a description and
 * comments; the constructor fills every member, so a new item is inactive, has group_id 0 and
 * carries no nulls.
 */
using System;
using SELMELIN.Data.objects;
namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class CustomGroupItem
    {
        public CustomGroupItem()
        {
            ID = 0;
            company_id = 0;
            group_id = 0;
            groupStr = string.Empty;
            code = string.Empty;
            description = string.Empty;
            comments = string.Empty;
            active = false;
        }

        public int ID { get; set; }
        public int company_id { get; set; }
        public int group_id { get; set; }
        public string groupStr { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }

        public bool active { get; set; }
    }
}
