namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one licence line of a subscription plan: licence type, user count and a bool active
    /// flag.
    /// </summary>
    public class sys_subscription_detail
    {
        public int id { get; set; }
        public int subscription_id { get; set; }
        public int license_type_id { get; set; }
        public int users { get; set; }
        public bool active { get; set; }
    
        /// <summary>
        /// Navigation to the plan whose id is in subscription_id.
        /// </summary>
        public virtual sys_subscription sys_subscription { get; set; }
    }
}
