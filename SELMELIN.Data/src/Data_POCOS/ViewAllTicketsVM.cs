/*
 * Page model for a ticket list. It holds flags for managing team or area tickets, the user's id
 * and LoginInfo, and a nested tickets view model. It also carries custom statuses both as records
 * and as dropdown items, plus categories, employees, area store options and integer folder and
 * status states.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;
using System.Collections.Generic;

namespace SELMELIN.Data.Data_POCOS
{
    public class ViewAllTicketsVM : BasePageConfig
    {
        public bool ManageTeamTickets { get; set; }
        public bool ManageAreaTickets { get; set; }
        public int UserID { get; set; }
        public ManageTicketsViewModel MngTicketsVM { get; set; }
        public List<CompanyTicketStatus> CustomStatuses { get; set; }
        public List<Generic_DropdownList> CustomStatusesList { get; set; }
        public List<Generic_ListItem> MappedSysStatusWithCustom { get; set; }
        public List<Generic_DropdownList> Categories { get; set; }
        public List<Generic_DropdownList> CompanyEmployees { get; set; }
        public List<Generic_DropdownList> AreaStoresOptns { get; set; }
        public int UpFolderState { get; set; }
        public int DownFolderState { get; set; }
        public int Custom_status { get; set; }
        public LoginInfo UserData { get; set; }
    }
}
