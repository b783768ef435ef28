/*
 * Page model for a targets view: a lead calendar with its type number and host URL, the returned
 * store target, the target as a string, and store, employee and team codes.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;

namespace SELMELIN.Data.Data_POCOS
{
    public class TargetsVM : BasePageConfig
    {
        public TargetsLeadCalendarInfo Calendar { get; set; }
        public StoreTarget ReturnTarget { get; set; }
        public string VmObjectTarget { get; set; }
        public string StoreCode { get; set; }
        public int LeadCalendarType { get; set; }
        public string LeadHostUrl { get; set; }
        public string EmpCode { get; set; }
        public string TeamName { get; set; }

    }
}
