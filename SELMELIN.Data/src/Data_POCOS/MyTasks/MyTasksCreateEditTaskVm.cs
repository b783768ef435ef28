/*
 * Holds what a task create or edit page needs: flags for edit mode, assignee status and enabled
 * actions, dropdown options for departments, assignees and users working at the store today,
 * grouped options for reassignment, the current user's details and the task itself. Keyid is
 * carried alongside these.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Tasks;
using System.Collections.Generic;

namespace SELMELIN.Data.Data_POCOS.MyTasks
{
    public class MyTasksCreateEditTaskVM : BasePageConfig
    {
        public bool IsEdit { get; set; }
        public bool CanEdit { get; set; }
        public bool IsPersonalTask { get; set; }
        public bool IsTaskAssignee { get; set; }
        public bool ViewActions { get; set; }
        public bool IsParentTaskAssignee { get; set; }
        public bool ManageTasksEnable { get; set; }
        public bool ReassignTasksEnable { get; set; }
        public List<Generic_DropdownList> departmentOptions { get; set; }
        public List<Generic_DropdownList> AvailableAssignees { get; set; }
        public List<Generic_DropdownList> TodayWorkingStoreUsers { get; set; }
        public MultipleOptgroupOption AvailableAssigneesForReassign { get; set; }
        public PersonDTO CurrentUserDTO { get; set; }
        public TaskDTO TaskDTO { get; set; }
        public int Keyid { get; set; }
    }

}
