/*
 * Bundles one ApprovalDetails header with its ApprovalItem lines; the constructor creates both, so
 * approval and items are non-null until a setter replaces them.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class ApprovalVM
    {
        public ApprovalVM()
        {
            ID = 0;
            approval = new ApprovalDetails();
            items = new List<ApprovalItem>();
        }

        public int ID { get; set; }
        public ApprovalDetails approval { get; set; }
        public List<ApprovalItem> items { get; set; }
    }
}
