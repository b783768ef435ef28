/*
 * Maps a record of a sent e-receipt to the e_receipt_sent table and marks both ids as required on
 * the client side.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.ReceiptsSent
{
    public class ReceiptSent
    {
        public int e_receipt_sent_id { get; set; }
        public int e_receipt_id { get; set; }
    }

    public class ReceiptSentMap : EntityMap<ReceiptSent>
    {
        public ReceiptSentMap()
        {
            EntityName = "e_receipt_sent";
            // The sent-row id is the key and is marked read-only.
            Map(f => f.e_receipt_sent_id).Column("e_receipt_sent_id").Key().ReadOnly();
            Map(f => f.e_receipt_id).Column("e_receipt_id");
            AutoMap();
        }
    }

    public class ReceiptSentKo : KoObject<ReceiptSent>
    {
        public ReceiptSentKo()
        {
            ObjectName = "ReceiptSent";

            // The Required marks apply only to the KoObject's client-side validation. The
            // EntityMap does not carry them.
            Map(f => f.e_receipt_sent_id).Required();
            Map(f => f.e_receipt_id).Required();
            AutoMap();
        }
    }
}
