/*
 * Request shape for an ad hoc points action: a numeric action type, a loyalty_id, whole-number
 * points and a free-text reason.
 */
namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyAdhocTransactionRequest
    {
        public int actionType { get; set; }
        public string loyalty_id { get; set; }
        public int points { get; set; }
        public string actionReason { get; set; }
    }
}
