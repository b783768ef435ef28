using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class SPIFApprovalResponse
    {
        /// <summary>
        /// Reason the response has failed/passed.
        /// </summary>
        public List<string> messages { get; set; }

        /// <summary>
        /// Whether or not the approval process was a complete success.
        /// </summary>
        public bool operationSuccess { get; set; }

        /// <summary>
        /// Determines whether or not the front-end should show the input for the rejection reason. If false, assume that the correct response (true) was entered in the respected field.
        /// </summary>
        public bool pendingRejectionReason { get; set; }

        /// <summary>
        /// Messages starts as an empty list so callers can add to it directly; both flags start as
        /// false.
        /// </summary>
        public SPIFApprovalResponse()
        {
            this.messages = new List<string>();
        }
    }
}
