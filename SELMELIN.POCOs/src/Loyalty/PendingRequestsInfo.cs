/*
 * Pairs a loyalty_id with its count of pending requests.
 */
namespace SELMELIN.POCOs.Loyalty
{
    public class PendingRequestsInfo
    {
        public string loyalty_id { get; set; }
        public int requestsCount { get; set; }
    }
}
