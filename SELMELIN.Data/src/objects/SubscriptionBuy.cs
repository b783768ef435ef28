/*
 * Purchase request pairing a Subscription with Invoice details; the constructor creates both and
 * sets company_subscription_id to 0.
 */
namespace SELMELIN.Data.objects
{
    public class SubscriptionBuy
    {
        public SubscriptionBuy()
        {
            subscription = new Subscription();
            invoice = new Invoice();

            company_subscription_id = 0;
        }
        public Subscription subscription { get; set; }
        public Invoice invoice { get; set; }
        public int company_subscription_id { get; set; }
    }
}
