/*
 * Prepares an action and its child lists for saving. setHeaderStateAccordingToHeaderID chooses New
 * or Updated from task_action_id and passes that choice to setDeepState, which sets states on
 * targets, tasks, subtasks, tree nodes, watchers, reviewers and reassigners. setAuditFields then
 * stamps company_id and last_user on the header and calls setDetailsAuditFields, which copies
 * company and user ids down those lists according to the header State and, in the Updated branch,
 * each child's own State. Running the state pass before the audit pass matters because the audit
 * copy reads what the state pass wrote. TaskActionMap binds the header to its table, and the
 * remaining classes are rows and nested lists for overviews, template copying, searches, area and
 * store task trees, and an Excel export.
 */
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// An action header that owns the child lists, along with their persistence State and the audit
    /// stamping that is applied before saving.
    /// </summary>
    [Serializable]
    public class TaskAction : IObjectWithState
    {
        #region Attributes

        /// <summary>
        /// Primary key. setHeaderStateAccordingToHeaderID treats any value below 1 as an unsaved
        /// action, and TaskActionMap marks this field ReadOnly for the SpInsert command type.
        /// </summary>
        [Key]
        public int task_action_id { get; set; }

        /// <summary>
        /// title and description are the only free-text fields on the header, and nothing in this
        /// class limits or checks their content.
        /// </summary>
        public string title { get; set; }

        public string description { get; set; }

        public int priority { get; set; }

        public int department { get; set; }

        public int category { get; set; }

        public int status { get; set; }

        /// <summary>
        /// start_date, due_date and finalize_date are nullable here, but the overview, search and
        /// Excel rows use non-nullable DateTime, so copying a null into them needs a chosen
        /// substitute.
        /// </summary>
        public DateTime? start_date { get; set; }

        public DateTime? due_date { get; set; }

        public DateTime? finalize_date { get; set; }

        // Default False
        public bool smart_attach_materials { get; set; }

        // Default False
        public bool is_recurring { get; set; }

        /// <summary>
        /// This is an int kept next to is_recurring, and nothing in this class ties the two
        /// together, so a non-recurring action can still carry a schedule value.
        /// </summary>
        public int recurrence_schedule { get; set; }

        // Default False
        public bool review_tasks_completion { get; set; }

        /// <summary>
        /// None of the audit methods here touch create_date or last_update; they stamp only user
        /// and company ids, so the dates have to be filled elsewhere.
        /// </summary>
        public DateTime create_date { get; set; }

        /// <summary>
        /// In the New branch of setDetailsAuditFields this value is copied as create_user onto
        /// tasks, their file types, roles and reminders, and onto targets, tree nodes, watchers,
        /// reviewers and reassigners, so it must hold the creator before that call.
        /// </summary>
        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        /// <summary>
        /// setAuditFields writes this value. In the Updated and Unchanged branches it also becomes
        /// the create_user of any child whose own State is New.
        /// </summary>
        public int last_user { get; set; }

        /// <summary>
        /// setDetailsAuditFields copies this onto each child and grandchild it visits, so the rows
        /// it reaches all share the header's company.
        /// </summary>
        public int company_id { get; set; }

        public bool show_in_flight_plan { get; set; }

        public DateTime? task_distribution_date { get; set; }

        public DateTime? last_recurrence_date { get; set; }

        public int cancelled_by { get; set; }

        public int base_schedule_action_id { get; set; }

        public int iteration_number { get; set; }

        public DateTime? planned_publish_date { get; set; }

        public int date_iteration_type { get; set; }

        /// <summary>
        /// TaskActionMap ignores this property, so it exists only on the object and has no column
        /// in the header table.
        /// </summary>
        public bool is_reassignment { get; set; }

        public int reward_id { get; set; }

        /// <summary>
        /// The State and the child lists below are left out of AutoMapper mapping, so they must be
        /// filled and set separately after a map.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Tasks is the only child list with nested lists of its own (subtasks, allowed file types,
        /// roles, reminders), and both setDeepState and setDetailsAuditFields walk into those.
        /// </summary>
        [IgnoreMap]
        public List<TaskActionTask> Tasks { get; set; }

        /// <summary>
        /// No method in this class touches SupportMaterial, so its items keep their own State and
        /// audit fields whatever happens to the header.
        /// </summary>
        [IgnoreMap]
        public List<TaskActionSupportMaterialView> SupportMaterial { get; set; }

        /// <summary>
        /// In setDeepState(Updated), targets, tree nodes, watchers, reviewers and reassigners all
        /// use record_id above zero to choose Updated and zero or less to choose New.
        /// </summary>
        [IgnoreMap]
        public List<TaskActionTarget> Targets { get; set; }

        [IgnoreMap]
        public List<TaskActionSelectedTargetNode> SelectedTreeNodes { get; set; }

        [IgnoreMap]
        public List<TaskActionWatcher> Watchers { get; set; }

        [IgnoreMap]
        public List<TaskActionReviewer> Reviewers { get; set; }

        [IgnoreMap]
        public List<TaskActionReAssigner> ReAssigners { get; set; }


        #endregion Attributes

        #region Miscellaneous Methods

        /// <summary>
        /// Sets this action's State and carries it down to the child lists. New forces every child
        /// to New, while Updated gives each non-Removed child New or Updated by its own id. Other
        /// states change only the header.
        /// </summary>
        public void setDeepState(State state)
        {
            // A null or empty child list is skipped in both branches, so calling this before the
            // lists are loaded changes only the header.
            this.State = state;

            // For example, setDeepState(State.Removed) sets the header to Removed and returns with
            // the State of every child unchanged.
            switch (state)
            {
                // In the New case every child list, ReAssigners included, is set to New.
                case BTInfra.Data.State.New:

                    // In this branch, a child already marked Removed is also set to New, unlike
                    // the Updated branch, which leaves Removed children alone.
                    if (this.Targets != null && this.Targets.Count > 0)
                    {
                        // List<T>.ForEach throws if the list is modified during the loop, so these
                        // lambdas may change item fields but must not add or remove items.
                        this.Targets.ForEach(t =>
                        {
                            t.State = state;
                        });
                    }

                    if (this.Tasks != null && this.Tasks.Count > 0)
                    {
                        this.Tasks.ForEach(t =>
                        {
                            // Tasks get the full setDeepState call rather than a plain State
                            // assignment, so each task applies its own rules to its own children.
                            t.setDeepState(state);
                        });
                    }

                    if (this.SelectedTreeNodes != null && this.SelectedTreeNodes.Count > 0)
                    {
                        this.SelectedTreeNodes.ForEach(n =>
                        {
                            n.State = state;
                        });
                    }

                    if (this.Watchers != null && this.Watchers.Count > 0)
                    {
                        this.Watchers.ForEach(w =>
                        {
                            // This reads this.State, which was assigned above, so the value equals
                            // the state argument.
                            w.State = this.State;
                        });
                    }

                    if (this.Reviewers != null && this.Reviewers.Count > 0)
                    {
                        this.Reviewers.ForEach(r =>
                        {
                            r.State = this.State;
                        });
                    }

                    if (this.ReAssigners != null && this.ReAssigners.Count > 0)
                    {
                        this.ReAssigners.ForEach(r =>
                        {
                            r.State = this.State;
                        });
                    }

                    break;

                // For example, watchers {record_id 7, Unchanged}, {record_id 0, Unchanged} and
                // {record_id 3, Removed} end as Updated, New and Removed.
                case BTInfra.Data.State.Updated:

                    if (this.Targets != null)
                    {
                        // Only non-Removed targets are touched, so rows already flagged for
                        // deletion keep that flag; a record_id above zero marks a row that already
                        // exists and becomes Updated, while zero or less becomes New.
                        if (this.Targets.Count(t => t.State != BTInfra.Data.State.Removed) > 0)
                        {
                            this.Targets.FindAll(t => t.State != BTInfra.Data.State.Removed).ForEach(t =>
                            {
                                t.State = t.record_id > 0 ? BTInfra.Data.State.Updated : BTInfra.Data.State.New;
                            });
                        }
                    }

                    // Tasks count as existing when task_id is above zero. Subtasks are handled in
                    // the next block, which walks every task, Removed ones included.
                    if (this.Tasks != null)
                    {
                        // In this branch tasks get only their own State, not a setDeepState call
                        // as in the New branch. A task's allowed file types, roles and reminders
                        // therefore keep whatever State they already had.
                        if (this.Tasks.Count(t => t.State != BTInfra.Data.State.Removed) > 0)
                        {
                            this.Tasks.FindAll(t => t.State != BTInfra.Data.State.Removed).ForEach(t =>
                            {
                                t.State = t.task_id > 0 ? BTInfra.Data.State.Updated : BTInfra.Data.State.New;
                            });
                        }
                    }

                    // Subtasks follow the same rule by task_id, so a subtask of a Removed task
                    // still becomes New or Updated unless the subtask itself is Removed.
                    if (this.Tasks != null)
                    {
                        // Only the direct subtasks list of each task is walked here, and no deeper
                        // level is visited.
                        this.Tasks.ForEach(t =>
                        {
                            if (t.subtasks != null)
                            {
                                if (t.subtasks.Count(st => st.State != BTInfra.Data.State.Removed) > 0)
                                {
                                    t.subtasks.FindAll(st => st.State != BTInfra.Data.State.Removed).ForEach(st =>
                                    {
                                        st.State = st.task_id > 0 ? BTInfra.Data.State.Updated : BTInfra.Data.State.New;
                                    });
                                }
                            }
                        });

                    }

                    if (this.SelectedTreeNodes != null)
                    {
                        if (this.SelectedTreeNodes.Count(t => t.State != BTInfra.Data.State.Removed) > 0)
                        {
                            this.SelectedTreeNodes.FindAll(t => t.State != BTInfra.Data.State.Removed).ForEach(t =>
                            {
                                t.State = t.record_id > 0 ? BTInfra.Data.State.Updated : BTInfra.Data.State.New;
                            });
                        }
                    }

                    if (this.Watchers != null)
                    {
                        if (this.Watchers.Count(w => w.State != BTInfra.Data.State.Removed) > 0)
                        {
                            this.Watchers.FindAll(w => w.State != BTInfra.Data.State.Removed).ForEach(w =>
                            {
                                w.State = w.record_id > 0 ? BTInfra.Data.State.Updated : BTInfra.Data.State.New;
                            });
                        }
                    }

                    if (this.Reviewers != null)
                    {
                        if (this.Reviewers.Count(r => r.State != BTInfra.Data.State.Removed) > 0)
                        {
                            this.Reviewers.FindAll(r => r.State != BTInfra.Data.State.Removed).ForEach(r =>
                            {
                                r.State = r.record_id > 0 ? BTInfra.Data.State.Updated : BTInfra.Data.State.New;
                            });
                        }
                    }

                    if (this.ReAssigners != null)
                    {
                        if (this.ReAssigners.Count(r => r.State != BTInfra.Data.State.Removed) > 0)
                        {
                            this.ReAssigners.FindAll(r => r.State != BTInfra.Data.State.Removed).ForEach(r =>
                            {
                                r.State = r.record_id > 0 ? BTInfra.Data.State.Updated : BTInfra.Data.State.New;
                            });
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// company_id and last_user must be set here before setDetailsAuditFields runs, because
        /// that method copies them onto every child. Call this after the State has been set, since
        /// the copy branches on this.State.
        /// </summary>
        public void setAuditFields(int personID, int companyID)
        {
            this.company_id = companyID;
            // personID becomes last_user only, and create_user is not changed here, so a new
            // header depends on setHeaderStateAccordingToHeaderID having run first to set its
            // creator.
            this.last_user = personID;

            // If State is still at its default and matches none of the cases, the children keep
            // their own audit values.
            setDetailsAuditFields();
        }


        /// <summary>
        /// An id below 1 is taken as an unsaved action. Only then is create_user stamped and the
        /// whole graph marked New; a saved action keeps its create_user and marks its children
        /// Updated or New by their own ids.
        /// </summary>
        public void setHeaderStateAccordingToHeaderID(int personID)
        {
            // For example, task_action_id 0 or -1 counts as unsaved and takes the New path, while
            // 1 and above take the Updated path.
            if (this.task_action_id < 1)
            {
                this.create_user = personID;
                // create_user is set before the deep state so that both are ready when
                // setAuditFields later runs the New branch of the audit copy, which reads
                // create_user.
                setDeepState(State.New);
            }
            else
            {
                setDeepState(State.Updated);
            }
        }

        /// <summary>
        /// Copies company_id and the user fields from the header onto every child and grandchild.
        /// For a New header create_user comes from the header's create_user. For an Unchanged or
        /// Updated header, only children already in state New get create_user, taken from
        /// last_user.
        /// </summary>
        public void setDetailsAuditFields()
        {
            // A Removed header matches neither case, so its children receive no company or user
            // values from this method.
            switch (this.State)
            {
                // In this branch each child gets create_user without its own State being checked,
                // which matches setDeepState(New) having marked every child New.
                case BTInfra.Data.State.New:

                    if (this.Tasks != null && this.Tasks.Count > 0)
                    {
                        this.Tasks.ForEach(t =>
                        {
                            // company_id goes to every task and every nested list beneath it,
                            // whatever that item's State is.
                            t.company_id = this.company_id;
                            // A new header passes its creator on to tasks, file types, roles and
                            // reminders. Subtasks and their children use last_user instead; both
                            // are the same person when setHeaderStateAccordingToHeaderID ran
                            // first.
                            t.create_user = this.create_user;
                            t.last_user = this.last_user;

                            // Each list is checked for null and emptiness before its ForEach, and
                            // a null list is left null rather than replaced with an empty one.
                            if (t.allowed_file_types != null && t.allowed_file_types.Count > 0)
                            {
                                t.allowed_file_types.ForEach(ft =>
                                {
                                    ft.company_id = this.company_id;
                                    ft.create_user = this.create_user;
                                    ft.last_user = this.last_user;
                                });
                            }

                            if (t.Roles != null && t.Roles.Count > 0)
                            {
                                t.Roles.ForEach(r =>
                                {
                                    r.company_id = this.company_id;
                                    r.create_user = this.create_user;
                                    r.last_user = this.last_user;
                                });
                            }

                            if (t.Reminders != null && t.Reminders.Count > 0)
                            {
                                t.Reminders.ForEach(ft =>
                                {
                                    ft.company_id = this.company_id;
                                    ft.create_user = this.create_user;
                                    ft.last_user = this.last_user;
                                });
                            }

                            if (t.subtasks != null && t.subtasks.Count > 0)
                            {
                                t.subtasks.ForEach(st =>
                                {
                                    st.company_id = this.company_id;
                                    st.last_user = this.last_user;
                                    // A subtask's create_user comes from last_user and not
                                    // create_user, unlike its parent task.
                                    st.create_user = this.last_user;

                                    if (st.allowed_file_types != null && st.allowed_file_types.Count > 0)
                                    {
                                        st.allowed_file_types.ForEach(ft =>
                                        {
                                            ft.company_id = this.company_id;
                                            ft.last_user = this.last_user;
                                            ft.create_user = this.last_user;
                                        });
                                    }

                                    if (st.Reminders != null && st.Reminders.Count > 0)
                                    {
                                        st.Reminders.ForEach(ft =>
                                        {
                                            ft.company_id = this.company_id;
                                            ft.last_user = this.last_user;
                                            ft.create_user = this.last_user;
                                        });
                                    }
                                });
                            }
                        });
                    }

                    // Targets, tree nodes, watchers, reviewers and reassigners take the header's
                    // create_user, like tasks and unlike subtasks, which take last_user.
                    if (this.Targets != null && this.Targets.Count > 0)
                    {
                        this.Targets.ForEach(t =>
                        {
                            t.company_id = this.company_id;
                            t.create_user = this.create_user;
                            t.last_user = this.last_user;
                        });
                    }

                    if (this.SelectedTreeNodes != null && this.SelectedTreeNodes.Count > 0)
                    {
                        this.SelectedTreeNodes.ForEach(t =>
                        {
                            t.company_id = this.company_id;
                            t.create_user = this.create_user;
                            t.last_user = this.last_user;
                        });
                    }

                    if (this.Watchers != null && this.Watchers.Count > 0)
                    {
                        this.Watchers.ForEach(w =>
                        {
                            w.company_id = this.company_id;
                            w.create_user = this.create_user;
                            w.last_user = this.last_user;
                        });
                    }

                    if (this.Reviewers != null && this.Reviewers.Count > 0)
                    {
                        this.Reviewers.ForEach(r =>
                        {
                            r.company_id = this.company_id;
                            r.create_user = this.create_user;
                            r.last_user = this.last_user;
                        });
                    }

                    if (this.ReAssigners != null && this.ReAssigners.Count > 0)
                    {
                        this.ReAssigners.ForEach(r =>
                        {
                            r.company_id = this.company_id;
                            r.create_user = this.create_user;
                            r.last_user = this.last_user;
                        });
                    }

                    break;

                // Unchanged is grouped with Updated, so children of an unchanged header still get
                // company and last_user stamped. Roles are not visited here, only in the New
                // branch.
                case BTInfra.Data.State.Unchanged:
                case BTInfra.Data.State.Updated:

                    // For example, an edited action with last_user 42, a new task (State New) and
                    // an existing task (State Updated, create_user 10) ends with create_user 42
                    // and 10, both with last_user 42.
                    if (this.Tasks != null && this.Tasks.Count > 0)
                    {
                        this.Tasks.ForEach(t =>
                        {
                            t.company_id = this.company_id;
                            t.last_user = this.last_user;

                            // An existing child keeps its original create_user, and only a child
                            // added during this edit is credited to the current user.
                            if (t.State == BTInfra.Data.State.New)
                            {
                                t.create_user = this.last_user;
                            }

                            // Nested file types and reminders apply the New check to their own
                            // State, which setDeepState(Updated) does not set, so they get
                            // create_user only if they were already New.
                            if (t.allowed_file_types != null && t.allowed_file_types.Count > 0)
                            {
                                t.allowed_file_types.ForEach(ft =>
                                {
                                    ft.company_id = this.company_id;
                                    ft.last_user = this.last_user;

                                    if (ft.State == BTInfra.Data.State.New)
                                    {
                                        ft.create_user = this.last_user;
                                    }
                                });
                            }

                            if (t.Reminders != null && t.Reminders.Count > 0)
                            {
                                t.Reminders.ForEach(ft =>
                                {
                                    ft.company_id = this.company_id;
                                    ft.last_user = this.last_user;

                                    if (ft.State == BTInfra.Data.State.New)
                                    {
                                        ft.create_user = this.last_user;
                                    }
                                });
                            }

                            // Subtask states were set by the Updated branch of setDeepState, so a
                            // subtask with task_id 0 is New here and gets last_user as its
                            // creator.
                            if (t.subtasks != null && t.subtasks.Count > 0)
                            {
                                t.subtasks.ForEach(st =>
                                {
                                    st.company_id = this.company_id;
                                    st.last_user = this.last_user;

                                    if (st.State == BTInfra.Data.State.New)
                                    {
                                        st.create_user = this.last_user;
                                    }

                                    if (st.allowed_file_types != null && st.allowed_file_types.Count > 0)
                                    {
                                        st.allowed_file_types.ForEach(ft =>
                                        {
                                            ft.company_id = this.company_id;
                                            ft.last_user = this.last_user;

                                            if (ft.State == BTInfra.Data.State.New)
                                            {
                                                ft.create_user = this.last_user;
                                            }
                                        });
                                    }

                                    if (st.Reminders != null && st.Reminders.Count > 0)
                                    {
                                        st.Reminders.ForEach(ft =>
                                        {
                                            ft.company_id = this.company_id;
                                            ft.last_user = this.last_user;

                                            if (ft.State == BTInfra.Data.State.New)
                                            {
                                                ft.create_user = this.last_user;
                                            }
                                        });
                                    }
                                });
                            }
                        });
                    }

                    // After setDeepState(Updated), record_id 0 means New, so create_user is
                    // stamped, while a record_id above zero keeps the creator that was loaded.
                    if (this.Targets != null && this.Targets.Count > 0)
                    {
                        this.Targets.ForEach(t =>
                        {
                            t.company_id = this.company_id;
                            t.last_user = this.last_user;

                            if (t.State == BTInfra.Data.State.New)
                            {
                                t.create_user = this.last_user;
                            }
                        });
                    }

                    if (this.SelectedTreeNodes != null && this.SelectedTreeNodes.Count > 0)
                    {
                        this.SelectedTreeNodes.ForEach(t =>
                        {
                            t.company_id = this.company_id;
                            t.last_user = this.last_user;

                            if (t.State == BTInfra.Data.State.New)
                            {
                                t.create_user = this.last_user;
                            }
                        });
                    }

                    if (this.Watchers != null && this.Watchers.Count > 0)
                    {
                        this.Watchers.ForEach(w =>
                        {
                            w.company_id = this.company_id;
                            w.last_user = this.last_user;

                            if (w.State == BTInfra.Data.State.New)
                            {
                                w.create_user = this.last_user;
                            }
                        });
                    }

                    if (this.Reviewers != null && this.Reviewers.Count > 0)
                    {
                        this.Reviewers.ForEach(r =>
                        {
                            r.company_id = this.company_id;
                            r.last_user = this.last_user;

                            if (r.State == BTInfra.Data.State.New)
                            {
                                r.create_user = this.last_user;
                            }
                        });
                    }

                    if (this.ReAssigners != null && this.ReAssigners.Count > 0)
                    {
                        this.ReAssigners.ForEach(r =>
                        {
                            r.company_id = this.company_id;
                            r.last_user = this.last_user;

                            if (r.State == BTInfra.Data.State.New)
                            {
                                r.create_user = this.last_user;
                            }
                        });
                    }

                    break;
            }
        }
        #endregion Miscellaneous Methods

        /// <summary>
        /// Not mapped by AutoMapper; it only carries messages alongside the object.
        /// </summary>
        [AutoMapper.IgnoreMap]
        public List<string> error_messages { get; set; }
    }

    /// <summary>
    /// Table map of the action header for SQLExecute (MyTasksManager); is_reassignment is no column.
    /// </summary>
    public class TaskActionMap : EntityMap<TaskAction>
    {
        public TaskActionMap()
        {
            // EntityName gives the table name that the data layer uses for TaskAction rows.
            EntityName = "task_action_header";
            // The key is named explicitly here and marked ReadOnly for SpInsert, while the
            // remaining properties are left to AutoMap below.
            Map(f => f.task_action_id).Key().ReadOnly(dbCommandType.SpInsert);
            Map(f => f.is_reassignment).Ignore();
            AutoMap();
        }
    }

    /// <summary>
    /// A summary of one action for display: task counts and progress, three detail lists of
    /// comments, not-doable and overdue items, and an area and store tree.
    /// </summary>
    public class TaskActionOverviewDTO
    {
        public int task_action_id { get; set; }

        public string title { get; set; }

        public string description { get; set; }

        /// <summary>
        /// This is department_id here but department on TaskAction, so a copy that matches by name
        /// will not pair the two.
        /// </summary>
        public int department_id { get; set; }

        public int status { get; set; }

        public string department_description { get; set; }

        /// <summary>
        /// num_of_tasks and num_of_completed_tasks are stored separately from action_pct_completed,
        /// and nothing in this class computes one from the others.
        /// </summary>
        public int num_of_tasks { get; set; }

        /// <summary>
        /// An integer percentage, so fractional progress is dropped wherever this is filled.
        /// </summary>
        public int action_pct_completed { get; set; }

        public int num_of_completed_tasks { get; set; }

        public int estimated_workhours_total { get; set; }

        public int total_comments_count { get; set; }

        public int total_not_doable_count { get; set; }

        public int total_overdue_count { get; set; }

        /// <summary>
        /// These dates are non-nullable, unlike TaskAction's, so they read DateTime.MinValue when
        /// never set.
        /// </summary>
        public DateTime action_task_start_date { get; set; }

        public DateTime action_task_end_date { get; set; }

        public int total_unread_comments { get; set; }

        public int total_unread_not_do_able { get; set; }

        public int base_schedule_action_id { get; set; }

        public int recurrence_schedule { get; set; }

        public int iteration_number { get; set; }

        /// <summary>
        /// The three lists sit beside total_comments_count, total_not_doable_count and
        /// total_overdue_count, and those counts are not derived from the lists here.
        /// </summary>
        public List<FPActionDetailsObject> SimpleComments { get; set; }

        public List<FPActionDetailsObject> NotDoableTasks { get; set; }

        public List<FPActionDetailsObject> OverdueTasks { get; set; }

        /// <summary>
        /// Nests areas, then stores, then task items, then their subtasks, and each level carries
        /// its own comment, not-doable and overdue flags.
        /// </summary>
        public List<AreaStoresTasks> AreasStoresTasks { get; set; }

    }


    /// <summary>
    /// Each flag picks one section of a template action to copy; ActionID and CurrentActionID name
    /// the source and target action.
    /// </summary>
    public class ActionTemplateInput
    {
        public int ActionID { get; set; }

        public int CurrentActionID { get; set; }

        /// <summary>
        /// Every flag defaults to false, so an input with none set selects no section to copy.
        /// </summary>
        public bool ActionInfoFlag { get; set; }

        public bool TaskInfoFlag { get; set; }

        public bool AssignmentFlag { get; set; }

        public bool MaterialFlag { get; set; }

        public bool AdvancedFlag { get; set; }
    }

    /// <summary>
    /// A small lookup row for searching actions. action_code has no matching field on TaskAction.
    /// </summary>
    public class ActionSearchItem
    {
        public int action_id { get; set; }

        public string action_code { get; set; }

        public string action_title { get; set; }

        public int priority { get; set; }

        public int status { get; set; }
    }

    /// <summary>
    /// The top level of the area and store tree. The three has* flags are passed in, not derived
    /// from storeTasksList.
    /// </summary>
    public class AreaStoresTasks
    {
        public int area_id { get; set; }

        public string area_description { get; set; }

        public bool hasAreaComments { get; set; }

        public bool hasAreaNotDoAbleTasks { get; set; }

        public bool hasAreaOverdueTasks { get; set; }

        public List<StoreTasksListItem> storeTasksList { get; set; }

        /// <summary>
        /// hasAreaOverdueTasks is assigned twice with the same value. storeTasksList may be null
        /// when it is not passed.
        /// </summary>
        public AreaStoresTasks(int area_id, string area_description, bool hasAreaComments, bool hasAreaNotDoAbleTasks, bool hasAreaOverdueTasks, List<StoreTasksListItem> storeTasksList = null)
        {

            this.area_id = area_id;
            this.area_description = area_description;
            this.hasAreaComments = hasAreaComments;
            this.hasAreaNotDoAbleTasks = hasAreaNotDoAbleTasks;
            this.hasAreaOverdueTasks = hasAreaOverdueTasks;
            this.hasAreaOverdueTasks = hasAreaOverdueTasks;
            this.storeTasksList = storeTasksList;

        }

        /// <summary>
        /// Leaves every flag false and storeTasksList null, for code that needs a parameterless
        /// constructor.
        /// </summary>
        public AreaStoresTasks()
        {
        }
    }

    /// <summary>
    /// The store level beneath an area, where storeTasks holds the task items for that store and
    /// the has* flags are supplied by the caller.
    /// </summary>
    public class StoreTasksListItem
    {
        public int store_id { get; set; }

        public string store_code { get; set; }

        public string store_description { get; set; }

        public bool hasStoreComments { get; set; }

        public bool hasStoreNotDoAbleTasks { get; set; }

        public bool hasStoreOverdueTasks { get; set; }

        public List<TaskListItemDetails> storeTasks { get; set; }

        /// <summary>
        /// storeTasks is null unless it is passed, so check it before iterating.
        /// </summary>
        public StoreTasksListItem(int store_id, string store_code, string store_description, bool hasStoreComments, bool hasStoreNotDoAbleTasks, bool hasStoreOverdueTasks, List<TaskListItemDetails> storeTasks = null)
        {
            this.store_id = store_id;
            this.store_code = store_code;
            this.store_description = store_description;
            this.hasStoreComments = hasStoreComments;
            this.hasStoreNotDoAbleTasks = hasStoreNotDoAbleTasks;
            this.hasStoreOverdueTasks = hasStoreOverdueTasks;
            this.storeTasks = storeTasks;
        }

        /// <summary>
        /// Leaves storeTasks null and every flag false.
        /// </summary>
        public StoreTasksListItem()
        {
        }
    }

    /// <summary>
    /// One task item for an assignee. parent_task_id links a subtask to its parent and subTasks
    /// holds its children, so the same type serves both levels of the tree.
    /// </summary>
    public class TaskListItemDetails
    {
        public int assignee_id { get; set; }

        public string assignee_first_name { get; set; }

        public string assignee_last_name { get; set; }

        public string assignee_code { get; set; }

        public string assignee_role_description { get; set; }

        public string profile_image { get; set; }

        public int company_task_id { get; set; }

        public int parent_task_id { get; set; }

        public string company_task_title { get; set; }

        public int company_task_status { get; set; }

        public int company_task_percentage_number { get; set; }

        public bool file_uploaded { get; set; }

        public int feedback_id { get; set; }

        public string file_name { get; set; }

        /// <summary>
        /// These subtask flags are passed in, not computed from subTasks, so they can disagree with
        /// the list if the caller fills them that way.
        /// </summary>
        public bool hasSubTaskOverdue { get; set; }

        public bool hasSubTaskNotDoAble { get; set; }

        public bool hasSubTaskComments { get; set; }

        public int task_type { get; set; }

        public string quick_response { get; set; }

        public int completion_type { get; set; }

        public List<FPActionDetailsObject> SimpleComments { get; set; }

        public List<FPActionDetailsObject> NotDoAbleTasks { get; set; }

        public List<FPActionDetailsObject> OverdueTasks { get; set; }

        public List<TaskListItemDetails> subTasks { get; set; }

        /// <summary>
        /// subTasks defaults to null, so a leaf item has no list rather than an empty one.
        /// </summary>
        public TaskListItemDetails(int assignee_id, string assignee_first_name, string assignee_last_name,
            string assignee_code, string assignee_role_description, string profile_image,
            int company_task_id, int parent_task_id, string company_task_title, int company_task_status,
            int company_task_percentage_number, bool file_uploaded, int feedback_id, string file_name,
            bool hasSubTaskOverdue, bool hasSubTaskNotDoAble, bool hasSubTaskComments, int task_type, 
            string quick_response, int completion_type,
            List<FPActionDetailsObject> SimpleComments, List<FPActionDetailsObject> NotDoAbleTasks,
            List<FPActionDetailsObject> OverdueTasks, List<TaskListItemDetails> subTasks = null)
        {
            this.assignee_id = assignee_id;
            this.assignee_first_name = assignee_first_name;
            this.assignee_last_name = assignee_last_name;

            this.assignee_code = assignee_code;
            this.assignee_role_description = assignee_role_description;
            this.profile_image = profile_image;
            this.company_task_id = company_task_id;
            this.parent_task_id = parent_task_id;
            this.company_task_title = company_task_title;
            this.company_task_status = company_task_status;
            this.company_task_percentage_number = company_task_percentage_number;
            this.file_uploaded = file_uploaded;
            this.feedback_id = feedback_id;
            this.file_name = file_name;
            this.hasSubTaskOverdue = hasSubTaskOverdue;
            this.hasSubTaskNotDoAble = hasSubTaskNotDoAble;
            this.hasSubTaskComments = hasSubTaskComments;
            this.task_type = task_type;

            this.quick_response = quick_response;
            this.completion_type = completion_type;
            // The three comment lists are stored exactly as given, so a null argument stays null.
            this.SimpleComments = SimpleComments;
            this.NotDoAbleTasks = NotDoAbleTasks;
            this.OverdueTasks = OverdueTasks;
            this.subTasks = subTasks;
        }

        public TaskListItemDetails()
        {
        }
    }

    /// <summary>
    /// A flat row that carries area, store, assignee and task fields together, using the same
    /// area_id, store_id, assignee_id and parent_task_id keys as the nested AreaStoresTasks levels.
    /// </summary>
    public class StoreTaskListItemDetails
    {

        public int area_id { get; set; }

        public string area_description { get; set; }

        public int assignee_id { get; set; }

        public string assignee_code { get; set; }

        public string assignee_first_name { get; set; }


        public string assignee_last_name { get; set; }

        public string assignee_role_description { get; set; }

        /// <summary>
        /// This holds raw image bytes, while TaskListItemDetails holds profile_image as a string.
        /// </summary>
        public byte[] image_thumbnail { get; set; }

        public int task_id { get; set; }

        public string task_code { get; set; }

        public int parent_task_id { get; set; }

        public string parent_task_title { get; set; }

        public string task_title { get; set; }

        public int company_task_percentage_number { get; set; }

        public int company_task_status { get; set; }

        public int store_id { get; set; }

        public string store_code { get; set; }

        public string store_description { get; set; }

        public bool file_uploaded { get; set; }

        public int feedback_id { get; set; }

        public string file_name { get; set; }

        /// <summary>
        /// start_date and end_date are non-nullable here, unlike TaskAction's dates, and read
        /// DateTime.MinValue when never set.
        /// </summary>
        public DateTime start_date { get; set; }

        public DateTime end_date { get; set; }

        public int priority { get; set; }

        public int task_type { get; set; }

        public string quick_response { get; set; }

        /// <summary>
        /// Its name matches the task_action_header table given as EntityName in TaskActionMap.
        /// </summary>
        public int task_action_header_id { get; set; }

        public int completion_type { get; set; }
    }

    /// <summary>
    /// A search row that carries a State so it can pass through the same IObjectWithState handling.
    /// Here cancelled_by is a display string, not the int user id used on TaskAction.
    /// </summary>
    public class SearchTaskActionHeader : IObjectWithState
    {
        public int task_action_id { get; set; }

        public string title { get; set; }

        public int priority { get; set; }

        /// <summary>
        /// Search dates are non-nullable, so a header whose dates are null on TaskAction needs a
        /// substitute value when filling this row.
        /// </summary>
        public DateTime start_date { get; set; }

        public DateTime due_date { get; set; }

        public DateTime planned_publish_date { get; set; }

        public string user_fullname { get; set; }

        public DateTime request_approval_date { get; set; }

        public int status { get; set; }

        public int company_id { get; set; }

        public string approval_result { get; set; }

        public string approval_user { get; set; }

        public string rejection_comment { get; set; }

        public int completion_percentage { get; set; }

        public string cancelled_by { get; set; }

        public int category { get; set; }

        public int department { get; set; }

        public int base_schedule_action_id { get; set; }

        public int total_tasks { get; set; }

        public int total_completed_tasks { get; set; }

        public int not_doable_tasks { get; set; }

        public int overdue_tasks { get; set; }

        public string platformname { get; set; }

        /// <summary>
        /// No method in this class sets State, so it stays at the enum default until a caller
        /// assigns it.
        /// </summary>
        public State State { get; set; }

    }

    /// <summary>
    /// Each column's header and order come from its ExcelReportColumn attribute, with positions 0
    /// to 10, so keep positions unique and in sequence when adding columns.
    /// </summary>
    public class TaskActionToExcel
    {
        [Utilities.Reporting.ExcelReportColumn(columnName = "Code", position = 0)]
        public string code { get; set; }

        [Utilities.Reporting.ExcelReportColumn(columnName = "Title", position = 1)]
        public string title { get; set; }

        /// <summary>
        /// priority and status are strings in this export while the header and search row hold
        /// ints, so filling them needs a conversion to text.
        /// </summary>
        [Utilities.Reporting.ExcelReportColumn(columnName = "Priority", position = 2)]
        public string priority { get; set; }

        [Utilities.Reporting.ExcelReportColumn(columnName = "Status", position = 3)]
        public string status_description { get; set; }

        /// <summary>
        /// Export dates are non-nullable, so an action with no start, end or request date shows
        /// DateTime.MinValue unless whoever fills the row substitutes something.
        /// </summary>
        [Utilities.Reporting.ExcelReportColumn(columnName = "Start Date", position = 4)]
        public DateTime start_date { get; set; }

        [Utilities.Reporting.ExcelReportColumn(columnName = "End Date", position = 5)]
        public DateTime due_date { get; set; }

        [Utilities.Reporting.ExcelReportColumn(columnName = "Request", position = 6)]
        public DateTime request_approval_date { get; set; }

        /// <summary>
        /// This column is an int, while SearchTaskActionHeader.approval_user is a string, so
        /// copying between them needs a conversion.
        /// </summary>
        [Utilities.Reporting.ExcelReportColumn(columnName = "Approval User", position = 7)]
        public int approval_user { get; set; }

        [Utilities.Reporting.ExcelReportColumn(columnName = "Rejection Reason", position = 8)]
        public string rejection_comment { get; set; }

        /// <summary>
        /// This is a string here, while the search row holds an int, so the text shown in the sheet
        /// is decided wherever the value is filled.
        /// </summary>
        [Utilities.Reporting.ExcelReportColumn(columnName = "Completion Percentage", position = 9)]
        public string completion_percentage { get; set; }

        /// <summary>
        /// This is a string like SearchTaskActionHeader.cancelled_by, so it copies from there
        /// directly, while TaskAction holds an int for this field.
        /// </summary>
        [Utilities.Reporting.ExcelReportColumn(columnName = "Cancelled By", position = 10)]
        public string cancelled_by { get; set; }
    }

}
