/*
 * Tracks a mobile data request for a user, with tick counts, an integer status and error text,
 * stored in the mobile_data_requests entity.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.Mobile 
{
    public class MobileServiceRequest
    {
        [PrimaryKey]
        public int id { get; set; }
        public long ticks { get; set; }
        public int user_id { get; set; }
        public long started { get; set; }
        public int status { get; set; }
        public string error { get; set; }

        /// <summary>
        /// Typed view over status: the setter stores the enum's integer and the getter casts it
        /// back, so both properties share one value.
        /// </summary>
        public MobileServiceRequestStatus requestStatus
        {
            set { status = (int)value; }
            get { return (MobileServiceRequestStatus)status; }
        }
    }

    public class MobileServiceRequestMap : EntityMap<MobileServiceRequest>
    {
        public MobileServiceRequestMap()
        {
            this.EntityName = "mobile_data_requests";
            // id is mapped explicitly as the key column and marked read-only for the insert
            // command before AutoMap maps the rest.
            base.Map(f => f.id).Column("id").Key().ReadOnly(dbCommandType.Insert, null);
            base.AutoMap();
        }
    }
}
