/*
 * Pairs one loyalty_id with a list of integer document IDs; the list may be null.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Loyalty
{
    public class DiscardLoyaltyDocumentsDTO
    {
        public string loyalty_id { get; set; }
        public List<int> documentIDs { get; set; }
    }
}
