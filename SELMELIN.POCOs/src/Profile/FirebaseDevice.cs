/*
 * Two unmapped holders: one device token string, one long push id.
 */
namespace SELMELIN.POCOs.Profile
{
    using Binarytree.Data.Mapping;

    public class FirebaseDevice
    {
        public string token { get; set; }
    }
    public class FirebasePushQueue
    {
        public long push_id { get; set; }


    }
}
