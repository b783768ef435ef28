/*
 * Holds one conversation message with its sender's person and company details, the send time both
 * as a DateTime and as display text, an integer unread status and the body text.
 */
using System;

namespace SELMELIN.Data
{
    public class ConvMessage
    {
        public int msg_id { get; set; }
        public int conv_id { get; set; }
        public int person_id { get; set; }
        public string person_descr { get; set; }
        public string person_username { get; set; }
        public int company_id { get; set; }
        public string company_descr { get; set; }
        public DateTime dateSent { get; set; }
        public string dateSentDescr { get; set; }
        public int unread_status { get; set; }
        public string text { get; set; }
    }
}
