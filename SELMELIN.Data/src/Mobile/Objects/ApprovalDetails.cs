/*
 * Holds the header of an approval as a plain serializable record. Its parameterless constructor
 * gives every member a neutral value. It pairs with ApprovalItem rows inside ApprovalVM.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class ApprovalDetails
    {
        public ApprovalDetails()
        {
            ID = 0;
            // new DateTime() is DateTime.MinValue, 1 January 0001, so an unset date can be told
            // apart only by comparing with that value.
            datefrom = new DateTime();
            dateto = new DateTime();
            comments = string.Empty;
            delivery_date = new DateTime();
            deliverycostin = false;
            currency = string.Empty;
            description = string.Empty;
            create_date = new DateTime();
            create_user = string.Empty;
            folder = string.Empty;
            target_cost_total = decimal.Zero;
            // approval_date is kept as text rather than DateTime, so this type applies no parsing
            // or date format to it.
            approval_date = string.Empty;
            approval_comments = string.Empty;

            quote_id = 0;
        }

        public int ID { get; set; }
        public int quote_id { get; set; }
        public DateTime datefrom { get; set; }
        public DateTime dateto { get; set; }
        public string comments { get; set; }
        public DateTime delivery_date { get; set; }
        public bool deliverycostin { get; set; }
        public string currency { get; set; }
        public string description { get; set; }
        public DateTime create_date { get; set; }
        public string create_user { get; set; }
        public string folder { get; set; }
        public Decimal target_cost_total { get; set; }
        public string approval_date { get; set; }
        public string approval_comments { get; set; }
    }
}
