/*
 * Page model for a targets view: a person, a store code with its StoreTarget, Targets and MyTeam
 * flags, and the target as a string.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data.Data_POCOS
{
    public class TargetsLastVM : BasePageConfig
    {
        public string VmObjectTarget { get; set; }
        public SELMELIN.POCOs.Profile.Person Person { get; set; }
        public bool Targets { get; set; }
        public bool MyTeam { get; set; }
        public string StoreCode { get; set; }
        public StoreTarget StoreTarget { get; set; }
    }
}
