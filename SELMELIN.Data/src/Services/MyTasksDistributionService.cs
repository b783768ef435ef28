/*
 * Turns a task action's selected targets into per-store copies of its tasks. distFunc groups the
 * selections into sets of person ids keyed by store and assignment type, expanding area-level
 * selections to every store under that area and person-less lookups to every person below the
 * chosen branch of the eligible-targets tree. GenerateActionTasks loads the selections, builds a
 * template of main tasks and subtasks, and clones it for each grouped target: Direct targets get
 * one copy per person with that person as assignee, DropBox targets get one copy per store listing
 * every person as eligible. MapMaterialsToTargets separately reads target codes from
 * support-material file names.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services
{
    public class MyTasksDistributionService : SELMELIN.Data.Services.Interfaces.BaseDistributionService<TaskActionSelectedTargetNode, MyTasksDistributionResult>
    {
        private SELMELIN.Data.Entity.ApplicationDbContext db { get; set; }
        public AuthorizationManager authManager { get; set; }

        /// <summary> 
        /// MyTasksDistributionService with DataSource prefilled in constructor 
        /// </summary> 
        public MyTasksDistributionService(SELMELIN.Data.Entity.ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            // The authorization manager shares this context and is used by GenerateActionTasks to
            // decide, per person, whether a Direct copy also gets a manager assignee.
            authManager = new AuthorizationManager(db);
        }
        /// <summary>
        /// Tree of areas whose children are stores, then roles and persons below. It is read by
        /// area expansion and person lookups, and only the three-argument constructor sets it.
        /// </summary>
        public List<TaskActionEligibleTargetsTreeNode> entireTreeNodeList { get; set; }
        public MyTasksDistributionService(List<TaskActionEligibleTargetsTreeNode> entireTreeNodeList, List<TaskActionSelectedTargetNode> selectedNodes, SELMELIN.Data.Entity.ApplicationDbContext dbCtx)
        {
            this.entireTreeNodeList = entireTreeNodeList;
            // dataSource comes from the base class, and distFunc later removes entries from this
            // same list.
            this.dataSource = selectedNodes;
            db = dbCtx;
            authManager = new AuthorizationManager(db);
        }
        /// <summary> 
        /// Parameterless constructor 
        /// </summary> 
        public MyTasksDistributionService()
        {

        }

        public override List<MyTasksDistributionResult> distFunc()
        {
            // First throws InvalidOperationException on an empty dataSource, so distFunc needs at
            // least one selection.
            var companyId = dataSource.First().company_id;
            // Key is (storeID, assignment type as int). The same store therefore gets separate
            // Direct and DropBox entries, and the HashSet drops duplicate persons.
            var targetCalculator = new Dictionary<Tuple<int, int>, HashSet<int>>();

            // Both passes keep only entries with a nonzero person_id, so a person-less lookup
            // happens only through the area expansion, which passes person 0.
            var directAssignmentSelectionList = dataSource
                .FindAll(t => t.assignment_type == (int)POCOs.Enums.TaskAssignmentType.Direct && t.person_id != 0);
            AppendStoreLevelAssignmentFromSelectionList(targetCalculator, directAssignmentSelectionList, POCOs.Enums.TaskAssignmentType.Direct);

            // Built after the direct pass has run, so by now dataSource no longer holds
            // Direct entries.
            var eligibleListLeftovers = dataSource.FindAll(t => t.assignment_type == (int)POCOs.Enums.TaskAssignmentType.DropBox && t.person_id != 0);
            AppendStoreLevelAssignmentFromSelectionList(targetCalculator, eligibleListLeftovers, POCOs.Enums.TaskAssignmentType.DropBox);

            // Example: selections Direct store 7 person 3, Direct store 7 person 3, DropBox store
            // 7 person 5 give two results, (7, [3], Direct) and (7, [5], DropBox). Order follows
            // dictionary enumeration.
            return targetCalculator.Select(r => new MyTasksDistributionResult(r.Key.Item1, r.Value.ToList(), (POCOs.Enums.TaskAssignmentType)r.Key.Item2)).ToList();
        }

        /// <summary>
        /// Appends the selection list entry for Store level assignments
        /// </summary>
        /// <param name="_result">List of People for each store</param>
        /// <param name="selectionList">mobile-sumbitted selection list with Store as selection</param>
        /// <param name="assignmentType">Assignmnet Type of the selection list</param>
        public void AppendStoreLevelAssignmentFromSelectionList(Dictionary<Tuple<int, int>, HashSet<int>> _result, List<TaskActionSelectedTargetNode> selectionList, SELMELIN.POCOs.Enums.TaskAssignmentType assignmentType)
        {

            // A null or empty list does nothing, and it also skips the RemoveAll below.
            if (selectionList != null && selectionList.Count > 0)
            {
                selectionList.ForEach(t =>
                {
                    if(t.store_id > 0)
                    {
                        // Uses each entry's own assignment_type, not the assignmentType argument.
                        // Enum.ToObject does not check that the int is a defined member.
                        AppendStoreLevelAssignmentFromNode(_result, (POCOs.Enums.TaskAssignmentType)Enum.ToObject(typeof(POCOs.Enums.TaskAssignmentType), t.assignment_type), t.area_id, t.store_id, t.role_id, t.person_id);
                    }
                    else
                    {
                        // Area-level selection: First throws if the area is missing from the tree.
                        // Each store child is then added with role and person 0, so every person
                        // under those stores becomes a target, whatever person_id the entry had.
                        var Stores = entireTreeNodeList.First(n => n.area_id == t.area_id).children.Select(c => c.store_id).ToList();
                        if(Stores != null)
                        {
                            Stores.ForEach(gs => 
                            {
                                AppendStoreLevelAssignmentFromNode(_result, (POCOs.Enums.TaskAssignmentType)Enum.ToObject(typeof(POCOs.Enums.TaskAssignmentType), t.assignment_type), t.area_id, gs, 0, 0);
                            });
                        }
                    }
                    
                });
                // Removes Direct entries from the whole dataSource, not just from selectionList,
                // and it runs after each non-empty pass.
                dataSource.RemoveAll(r => r.assignment_type == (int)POCOs.Enums.TaskAssignmentType.Direct);
            }
        }

        /// <summary>
        /// AppendStoreLevelAssignmentFromNode appends the given person as target if one is given, 
        /// else it fetches all persons under the node and appends them as targets
        /// </summary>
        /// <param name="_result">Dictionary with &lt;storeID, persons under process&gt; </param>
        /// <param name="assignmentType"></param>
        /// <param name="areaID"></param>
        /// <param name="storeID"></param>
        /// <param name="roleID"></param>
        /// <param name="personID"></param>
        public void AppendStoreLevelAssignmentFromNode(Dictionary<Tuple<int, int>, HashSet<int>> _result, POCOs.Enums.TaskAssignmentType assignmentType, int areaID, int storeID, int roleID, int personID = 0)
        {
            // Example: storeID 7 with DropBox gives key (7, DropBox value). A later call for the
            // same store and type adds to the same set.
            Tuple<int, int> key = new Tuple<int, int>(storeID, (int)assignmentType);
            if (!_result.ContainsKey(key))
            {
                // The key is created before any person is added, so a store with no persons under
                // it still produces a result with an empty person list.
                _result.Add(key, new HashSet<int>());
            }
            if (personID != 0)
            {
                _result[key].Add(personID);
            }
            else
            {
                // Role 0 stops the lookup at the store node, so all persons in every role of that
                // store are collected.
                var personIDs = GetPersonsUnderBranch(this.entireTreeNodeList, areaID, storeID, roleID);
                foreach (var pid in personIDs)
                {
                    _result[key].Add(pid);
                }
            }
        }

        /// <summary>    
        /// Gets the task for this specific task action. 
        /// Takes selected targets for this task action as argument 
        /// computes targets recursively and get the task and task assignee 
        /// collections ready for database commit 
        /// </summary>  
        /// <param name="taskAction">TaskAction object with SelectedTreeNodes.</param> 
        /// <returns>List of POCOs.Tasks.Task objects with target and task relations</returns> 
        public List<POCOs.Tasks.Task> GenerateActionTasks(TaskAction taskAction)
        {
            var tasksForThisTaskAction = new List<SELMELIN.POCOs.Tasks.Task>();
            // LoadDataSource and mapTargets come from the base class, and the grouped targets
            // consumed below are read from mapTargets' outputTargets.
            LoadDataSource(taskAction.SelectedTreeNodes);
            var mapParticularTargets = mapTargets();
            var template = GetTemplateForDistribution(taskAction);
            // With no valid template tasks, nothing is cloned and an empty list is returned.
            if (template.Count > 0)
            {
                mapParticularTargets.outputTargets.ForEach(target =>
                {
                    var tasksForTheseTargets = new List<SELMELIN.POCOs.Tasks.Task>();
                    switch (target.assignment_type)
                    {
                        case POCOs.Enums.TaskAssignmentType.Direct:
                            // Direct: each person gets a full clone of the template, so 2 persons
                            // and 3 template tasks give 6 tasks.
                            target.personIDs.ForEach(p =>
                            {
                                // Assignments are set on clones, so the template objects stay as
                                // built and each person's copies get their own store, type and
                                // assignee values.
                                var distributedTasks = new List<SELMELIN.POCOs.Tasks.Task>(template.Select(t => SELMELIN.Utilities.ObjectCloner.Clone<SELMELIN.POCOs.Tasks.Task>(t)));

                                distributedTasks.ForEach(t =>
                                {
                                    t.store_id = target.storeID;
                                    t.assignment_type = (int)target.assignment_type;
                                    t.Assignees = new List<POCOs.Tasks.TaskAssignee>()
                                    {
                                        new POCOs.Tasks.TaskAssignee()
                                        {
                                            person_id = p,
                                            task_id = t.task_id,
                                            company_id = taskAction.company_id,
                                            create_date = DateTime.Now,
                                            create_user = taskAction.last_user,
                                            last_update = DateTime.Now,
                                            last_user = taskAction.last_user
                                        }
                                    };
                                    // The permission is checked per person. When it is enabled,
                                    // the same person is also recorded as manager assignee on that
                                    // copy.
                                    if (authManager.UserHasPermission(ModulePermission.SelmelinStore_MyTasks_ManageTeamTasks, PermissionType.Enabled, p, taskAction.company_id, -1, true, false))
                                    {
                                        t.ManagerAssignees = new List<POCOs.Tasks.TaskManagerAssignee>()
                                        {
                                            new POCOs.Tasks.TaskManagerAssignee()
                                            {
                                                person_id = p,
                                                task_id = t.task_id,
                                                company_id = taskAction.company_id,
                                                create_date = DateTime.Now,
                                                create_user = taskAction.last_user,
                                                last_date = DateTime.Now,
                                                last_user = taskAction.last_user
                                            }
                                        };
                                    }
                                    else
                                    {
                                        // Without the permission, the copy gets an empty manager
                                        // list rather than keeping whatever the clone carried.
                                        t.ManagerAssignees = new List<POCOs.Tasks.TaskManagerAssignee>();
                                    }

                                });
                                tasksForTheseTargets.AddRange(distributedTasks);
                            });
                            break;
                        case POCOs.Enums.TaskAssignmentType.DropBox:
                            // DropBox: one clone of the template per store target, shared by all
                            // its persons, so 4 persons and 3 template tasks give 3 tasks, each
                            // with 4 eligible assignees.
                            var distributedEligibleTasks = new List<SELMELIN.POCOs.Tasks.Task>(template.Select(t => SELMELIN.Utilities.ObjectCloner.Clone<SELMELIN.POCOs.Tasks.Task>(t)));

                            distributedEligibleTasks.ForEach(t =>
                            {
                                t.ElligibleAssignees = new List<POCOs.Tasks.TaskEligibleAssignee>();
                                t.store_id = target.storeID;
                                t.assignment_type = (int)target.assignment_type;
                                target.personIDs.ForEach(p =>
                                {
                                    t.ElligibleAssignees.Add(
                                        new POCOs.Tasks.TaskEligibleAssignee()
                                        {
                                            person_id = p,
                                            task_id = t.task_id,
                                            company_id = taskAction.company_id,
                                            create_date = DateTime.Now,
                                            create_user = taskAction.last_user,
                                            last_update = DateTime.Now,
                                            last_user = taskAction.last_user
                                        });

                                });
                            });
                            tasksForTheseTargets.AddRange(distributedEligibleTasks);
                            break;

                    }
                    // Target types other than Direct and DropBox match no case and add nothing.
                    tasksForThisTaskAction.AddRange(new List<POCOs.Tasks.Task>(tasksForTheseTargets));
                });
            }
            return tasksForThisTaskAction;
        }

        public List<POCOs.Tasks.Task> GetTemplateForDistribution(POCOs.TaskAction taskAction)
        {
            try
            {
                // Exceptions thrown here are caught below, so the caller receives null instead of
                // an exception.
                if (taskAction.task_action_id == 0)
                    throw new ArgumentException("taskActionID can not be 0", "taskActionID");
                if (taskAction == null)
                    throw new NullReferenceException("Failed to load Task Action with id: " + taskAction);

                var template = new List<POCOs.Tasks.Task>();


                POCOs.Tasks.Task temporalTask = null;
                // Shared descending counter for provisional ids. Main task A with subtasks s1 and
                // s2, then main task B, are converted with -1, -2, -3 and -4 in that order.
                var uniqueTaskID = -1;
                var currentMainTaskID = 0;
                taskAction.Tasks.ForEach(t =>
                {
                    // Invalid main tasks are skipped together with all their subtasks.
                    if (t.IsTaskActionTaskValid(taskAction, t.task_id)) //Mobile Sync will create an object with only fields required for `IsTaskActionTasValid` function. Checks for string, datetime objects/properties.
                    {
                        temporalTask = t.ConvertToDistributedTask(taskAction, uniqueTaskID--, false);
                        currentMainTaskID = temporalTask.task_id;
                        template.Add(temporalTask);
                        if (t.subtasks != null && t.subtasks.Count > 0)
                        {
                            t.subtasks.ForEach(sb =>
                            {
                                if (sb.IsTaskActionTaskValid(taskAction, t.task_id, sb.task_id, true)) //Mobile Sync will create an object with only fields required for `IsTaskActionTasValid` function. Checks for string, datetime objects/properties.
                                {
                                    // Subtasks are converted through the parent with the subtask
                                    // passed in and currentMainTaskID, which links each one to its
                                    // parent's converted id. The template lists each parent
                                    // directly before its valid subtasks.
                                    temporalTask = t.ConvertToDistributedTask(taskAction, uniqueTaskID--, true, sb, currentMainTaskID);
                                    template.Add(temporalTask);
                                }
                            });
                        }
                    }
                });

                return template;
            }
            catch (Exception ex)
            {
                // Any failure is logged with the task action id and turned into a null result.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksService:GetTemplateForDistribution", "taskActionID: " + taskAction.task_action_id);
                return null;
            }
        }
        /// <summary>
        /// Narrows from area to store to role. Each level is searched with First among the children
        /// of the node found at the level above, so a missing id throws InvalidOperationException
        /// and a store id needs a positive area id.
        /// </summary>
        public HashSet<int> GetPersonsUnderBranch(List<TaskActionEligibleTargetsTreeNode> treeNodes, int areaID = 0, int storeID = 0, int roleID = 0)
        {
            HashSet<int> PersonIDs = new HashSet<int>();
            TaskActionEligibleTargetsTreeNode node = null;
            if (areaID > 0)
            {
                node = treeNodes.First(n => n.area_id == areaID);
            }
            if (storeID > 0)
            {
                node = node.children.First(n => n.store_id == storeID);
            }
            if (roleID > 0)
            {
                node = node.children.First(n => n.role_id == roleID);
            }
            // Collects the chosen node and all its descendants, so role 0 or store 0 widens the
            // lookup to the whole store or area.
            GetPersonsFromNode(PersonIDs, node);
            return PersonIDs;
        }

        public HashSet<int> GetPersonsUnderBranch(List<TaskActionEligibleTargetsTreeNode> treeNodes, TaskActionEligibleTargetsTreeNode node)
        {
            // Looks the node up again by its own area, store and role ids instead of walking it
            // directly.
            return GetPersonsUnderBranch(treeNodes, node.area_id, node.store_id, node.role_id);
        }
        public void GetPersonsFromNode(HashSet<int> personIDs, TaskActionEligibleTargetsTreeNode node)
        {
            // Depth-first walk adding every nonzero person_id. The shared HashSet collapses
            // persons reached through several branches.
            if (node.person_id != 0)
            {
                personIDs.Add(node.person_id);
            }
            if (node.children != null && node.children.Count > 0)
            {
                node.children.ForEach(n =>
                {
                    GetPersonsFromNode(personIDs, n);
                });
            }
        }

        /// <summary>
        /// This method takes lists of materials and tries to identify target codes from the file names. 
        /// In our current scheme, target codes are encoded in filenames (suffixed) delimited by underscore
        /// The target codes uniquely identify individual target to whom the material should be distributed/assigned to.
        /// Support materials are mapped to terget types - User, Role, Team, Geography
        /// </summary>
        /// <param name="materials"></param>
        /// <returns>SmartAttachDistributionHelper object. Contains targetType, targetCode and actionMaterialID</returns>
        public List<POCOs.Tasks.SmartAttachDistributionHelper> MapMaterialsToTargets(List<POCOs.TaskActionSupportMaterialView> materials)
        {
            var mappedTargets = new List<POCOs.Tasks.SmartAttachDistributionHelper>();
            // One lowercase letter from u, r, t or a followed by digits. The pattern is not
            // anchored and is case-sensitive, so the first such run anywhere in the segment is
            // taken.
            var pattern = @"(u\d+|r\d+|t\d+|a\d+)";
            var regExp = new System.Text.RegularExpressions.Regex(pattern);
            System.Text.RegularExpressions.Match match = null;
            materials.ForEach(m =>
            {
                // Only the text after the last underscore is searched, or the whole name if there
                // is none. Example: "plan_u12.pdf" gives segment "u12.pdf" and match "u12".
                match = regExp.Match(m.file_name.Split('_')[m.file_name.Split('_').Length - 1]);//test if the filename is suffixed with a target code
                if (match.Success)
                {
                    // The first letter picks the target type: u Employee, r Role, t Store, a Area.
                    // The digits after it become targetCode as a string, so "u12" gives Employee
                    // with code "12". Materials without a match are left out.
                    switch (match.Value.Substring(0, 1))
                    {
                        case "u":
                            mappedTargets.Add(new POCOs.Tasks.SmartAttachDistributionHelper() { targetType = POCOs.Enums.TargetType.Employee, targetCode = match.Value.Substring(1), actionMaterialID = m.record_id });
                            break;
                        case "r":
                            mappedTargets.Add(new POCOs.Tasks.SmartAttachDistributionHelper() { targetType = POCOs.Enums.TargetType.Role, targetCode = match.Value.Substring(1), actionMaterialID = m.record_id });
                            break;
                        case "t":
                            mappedTargets.Add(new POCOs.Tasks.SmartAttachDistributionHelper() { targetType = POCOs.Enums.TargetType.Store, targetCode = match.Value.Substring(1), actionMaterialID = m.record_id });
                            break;
                        case "a":
                            mappedTargets.Add(new POCOs.Tasks.SmartAttachDistributionHelper() { targetType = POCOs.Enums.TargetType.Area, targetCode = match.Value.Substring(1), actionMaterialID = m.record_id });
                            break;

                    }
                }
            });
            return mappedTargets;
        }


    }
    public class MyTasksDistributionResult
    {
        /// <summary>
        /// One grouped target: a store, the persons aimed at there and how they are assigned.
        /// </summary>
        public int storeID { get; set; }
        public List<int> personIDs { get; set; }
        public SELMELIN.POCOs.Enums.TaskAssignmentType assignment_type { get; set; }
        public MyTasksDistributionResult() { }
        public MyTasksDistributionResult(int storeID, List<int> personIDs, POCOs.Enums.TaskAssignmentType assignment_type)
        {
            this.storeID = storeID;
            this.personIDs = personIDs;
            this.assignment_type = assignment_type;
        }
        /// <summary>
        /// Starts with an empty, non-null person list for callers that add persons later.
        /// </summary>
        public MyTasksDistributionResult(int storeID, POCOs.Enums.TaskAssignmentType assignment_type)
        {
            this.storeID = storeID;
            this.assignment_type = assignment_type;
            this.personIDs = new List<int>();
        }
    }
}
