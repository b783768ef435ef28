/*
 * Describes a messaging_recipient row for attribute-driven mapping, where ID and person are tied
 * to message_id and person_id.
 */
using System;
namespace SELMELIN.Data
{
    [TableName("messaging_recipient", true, true, true)]
    public class MessagesList
    {
        [Column("message_id", true, false, false, true)]
        public int ID { get; set; }
        [Column("person_id", true, false, false, true)]
        public int person { get; set; }
        /// <summary>
        /// Unlike ID and person, read, folder and subfolder carry no Column attribute.
        /// </summary>
        public int read { get; set; }
        public int folder { get; set; }
        public int subfolder { get; set; }
        [Column("last_date", false, false, false, true)]
        public DateTime lastdate { get; set; }
        [Column("last_time", false, false, false, true)]
        public DateTime lasttime { get; set; }
    }
}
