/*
 * Carries a success flag with either a ReceiptDTO or messages. The constructor taking a receipt
 * leaves messages null, the list overload leaves receipt null, and the single-string overload
 * wraps its message in a new one-item list.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Receipts
{
    public class UpdateReceiptEmailResponse
    {
        public bool success { get; set; }
        public ReceiptDTO receipt { get; set; }
        public List<string> messages { get; set; }
        
        public UpdateReceiptEmailResponse() { }
          

        public UpdateReceiptEmailResponse(bool operationSuccess, ReceiptDTO data)
        {
            receipt = data;
            success = operationSuccess;

        }
        public UpdateReceiptEmailResponse(bool operationSuccess, List<string> msgs)
        {
            success = operationSuccess;
            messages = msgs;

        }
        public UpdateReceiptEmailResponse(bool operationSuccess, string msgs)
        {
            success = operationSuccess;
            messages = new List<string>();
            messages.Add(msgs);
        }


    }
}
