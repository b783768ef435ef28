/*
 * Registration states spaced by 100: Pending 0, Ok 100, Error 200.
 */
namespace SELMELIN.POCOs.Loyalty
{
    public enum LoyaltyPersonRegistrationStatus
    {
        Pending = 0,
        Ok = 100,
        Error = 200
    }
}
