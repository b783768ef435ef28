/*
 * Wraps one LoyaltyUserProfile as the UserProfile of an account-management payload.
 */
namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyManageAccountDTO
    {
        public LoyaltyUserProfile UserProfile { get; set; }
    }
}
