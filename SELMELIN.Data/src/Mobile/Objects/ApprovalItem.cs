/*
 * One line of an approval: name, category, quantity with a unit, and cost figures, all set to zero
 * or empty by the constructor.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class ApprovalItem
    {
        public ApprovalItem()
        {
            ID = 0;
            name = string.Empty;
            category = string.Empty;
            quantity = decimal.Zero;
            uom = string.Empty;
            max_cost = decimal.Zero;
            total = decimal.Zero;

            quote_id = 0;
        }

        public int ID { get; set; }
        public string name { get; set; }
        public string category { get; set; }
        public decimal quantity { get; set; }
        public string uom { get; set; }
        public decimal max_cost { get; set; }
        /// <summary>
        /// total is stored as given; nothing here computes it from quantity and max_cost.
        /// </summary>
        public decimal total { get; set; }
        public int quote_id { get; set; }
    }
}
