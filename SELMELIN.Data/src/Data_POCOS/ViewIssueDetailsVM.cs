/*
 * Page model for a single ticket's detail view. It holds the ticket, the viewing person, a
 * permission number and flags for ticket management and assignee status, plus option lists for
 * assignees, categories, history types and custom statuses grouped as pending, close and cancel.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Tickets;
using System;
using System.Collections.Generic;

namespace SELMELIN.Data.Data_POCOS
{
    public class ViewIssueDetailsVM : BasePageConfig
    {
        public Int32 PermissionType { get; set; }
        public TicketDetail Ticket { get; set; }
        public bool EditTicketsAssignee { get; set; }//check if user can assign ticket or not
        public bool ManageTickets { get; set; }
        public List<Generic_DropdownList> AvailableAssignees { get; set; }
        public List<CompanyTicketStatus> CustomStatuses { get; set; }
        public List<CompanyTicketStatus> CustomStatusesByRoleVisibleForSelection { get; set; }
        public List<Generic_DropdownList> PendingCustomStatuses { get; set; }
        public List<Generic_DropdownList> CloseCustomStatuses { get; set; }
        public List<Generic_DropdownList> CancelCustomStatuses { get; set; }
        public List<Generic_DropdownList> TicketCatetegories { get; set; }
        public List<Generic_DropdownList> HistoryTypes { get; set; }
        /// <summary>
        /// Each string key maps to its own dropdown option list. Reading an absent key through the
        /// indexer throws KeyNotFoundException, so use TryGetValue when a field may have no list.
        /// </summary>
        public Dictionary<string, List<Generic_DropdownList>> CustomMasterListFields { get; set; }
        public SELMELIN.POCOs.Profile.Person Person { get; set; }
        public bool IsTicketAssignee { get; set; }
    }
}
