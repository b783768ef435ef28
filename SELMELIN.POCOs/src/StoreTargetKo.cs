/*
 * Exposes StoreTarget to the client-side Knockout layer under the name StoreTarget, with no
 * property configured by hand before AutoMap.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Knockout;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class StoreTargetKo : KoObject<StoreTarget>
    {
        public StoreTargetKo()
        {
            ObjectName = "StoreTarget";
            AutoMap();
        }
    }
}
