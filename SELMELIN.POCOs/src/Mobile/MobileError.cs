/*
 * Records an error report from a mobile device, with the error payload kept as raw bytes. A map
 * binds the report to the mobile_errors entity through automatic property mapping.
 */
using System;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.Mobile
{
    public class MobileError
    {
        public int user_id { get; set; }
        public DateTime date { get; set; }
        public string os_version { get; set; }
        public int app_version { get; set; }
        public string device_id { get; set; }
        public byte[] error { get; set; }
    }

    public class MobileErrorMap : EntityMap<MobileError>
    {
        public MobileErrorMap()
        {
            this.EntityName = "mobile_errors";

            base.AutoMap();
        }
    }
}
