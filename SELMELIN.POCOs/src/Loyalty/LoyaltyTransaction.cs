/*
 * Ledger entry for a loyalty account: amount, issuer and authoriser with their times, the
 * attribution batch it came from, and a numeric type. transaction_type_description turns the type
 * into a Greek label, and like State it is kept out of AutoMapper mappings.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyTransaction : IObjectWithState
    {
        //id
        [Key]
        public int transaction_id { get; set; }
        public string loyalty_id { get; set; }
        public int person_id { get; set; }
        public decimal amount { get; set; }
        public int issued_by { get; set; }
        public string issued_by_description { get; set; }
        public DateTime issued_on { get; set; }
        public int authorized_by { get; set; }
        public DateTime authorized_on { get; set; }
        public int company_id { get; set; }
        /// <summary>
        /// Reads as Guid.Empty when never set, because Guid is a value type.
        /// </summary>
        public Guid point_attribution_batch_id { get; set; }
        public int transaction_type { get; set; }
        #region IObjectWithState
        [IgnoreMap]
        public State State
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Read-only: labels exist only for types 1 to 5. Any other value, such as the default 0,
        /// gives an empty string.
        /// </summary>
        [IgnoreMap]
        public string transaction_type_description 
        {
            get 
            {
                switch (transaction_type)
                {
                    case 1:
                        return "Απόδοση Πόντων";
                    case 2:
                        return "Εξαργύρωση Πόντων";
                    case 3:
                        return "Δώρο Πόντων";
                    case 4:
                        return "Ποινή Πόντων";
                    case 5:
                        return "Διορθωτική Κίνηση";
                    default:
                        return "";                
                }
            } 
        }
    }
}
