/*
 * Shapes task records into the mobile task model. MyTask is filled from a full task, from a
 * related-task summary, or from a combined view that also nests subtasks, comments and history.
 * source and category are then derived either per task through direct queries or in bulk from
 * lookup dictionaries. Companion types convert comments, history entries and action categories;
 * MyTaskMin is a compact task summary, and MyTaskSearchRequest adds sorting, date filters and
 * paging to the common request envelope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SELMELIN.POCOs.Mobile.MyTasks
{
    /// <summary>
    /// Every constructor calls init(), so subtasks, history and comments start as empty lists
    /// rather than null.
    /// </summary>
    public class MyTask
    {
        public MyTask(SELMELIN.POCOs.Tasks.Task task) {
            init();
            this.id = task.task_id;
            this.title = task.title;
            this.description = task.description;
            this.is_new = task.is_new;
            this.parent_id = task.parent_task_id;
            this.visible = task.visible_from;
            this.start = task.start_date;
            this.end = task.deadline;
            this.status = task.status;
            this.progress = task.completion_number;
            this.type = task.completion_type;
            this.priority = task.priority;
            this.team_id = task.store_id;
            this.estimation = task.estimated_time;
            this.assignment = task.assignment_type;
            this.user_id = task.assignee_person_id;
            this.questionnaire_id = task.questionnaire_id;
            this.department_id = task.department;
            this.review = task.requires_review;
            this.action_description = task.task_action_description;
            this.action_title = task.task_action_name;
            this.task_action_header_id = task.task_action_header_id;
            this.allow_subtasks = task.allow_subtask_creation;
            this.create_user = task.create_user;

            // spent takes the calculated actual time, and store takes the store's description text
            // while team_id holds its id.
            this.spent = task.calculated_actual_time;
            this.store = task.store_description;
        }

        /// <summary>
        /// Lighter constructor for related tasks that sets only id, title, description, team_id and
        /// user_id. Other numbers stay 0 and the nullable dates stay null.
        /// </summary>
        public MyTask(SELMELIN.POCOs.Tasks.RelatedTaskDTO task) {
            init();
            this.id = task.task_id;
            this.title = task.title;
            this.description = task.description;
            this.team_id = task.store_id;
            this.user_id = task.assignee_id;
        }

        /// <summary>
        /// The chained constructor first fills the scalar fields from task_full.TaskViewDTO; this
        /// body then adds subtasks, comments and history.
        /// </summary>
        public MyTask(
            SELMELIN.POCOs.Tasks.TaskViewFullDTO task_full, 
            SELMELIN.POCOs.Tasks.TaskDTO task, 
            List<SELMELIN.POCOs.Tasks.TaskHistoryDTO> history_list
        ) : this(task_full.TaskViewDTO) {
            // Calling init() again replaces the lists made by the chained constructor, so the
            // collections below start empty.
            init();
            // allow_subtasks is overwritten from the separate TaskDTO, replacing whatever the
            // chained constructor set.
            this.allow_subtasks = task.allow_subtask_creation;
            // Subtasks are added only when task_full.is_not_subtask is false. Each entry of
            // ListTaskViewDTO becomes a MyTask through the matching single-argument constructor.
            if (!task_full.is_not_subtask)
            {
                this.subtasks.AddRange(
                    from t in task_full.ListTaskViewDTO
                    select new MyTask(t)
                );
            }

            // task.Comments is enumerated with no null check, so it must not be null.
            this.comments.AddRange(
                from c in task.Comments
                select new MyTaskComment(c)
            );

            // history_list may be null, in which case history stays an empty list.
            if (history_list != null)
            {
                this.history.AddRange(
                    from h in history_list
                    select new MyTaskHistory(h)
                );
            }

        }

        void init() {
            this.subtasks = new List<MyTask>();
            this.history = new List<MyTaskHistory>();
            this.comments = new List<MyTaskComment>();
        }

        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public bool is_new { get; set; }
        public int parent_id { get; set; }
        public DateTime? visible { get; set; }
        public DateTime? start { get; set; }
        public DateTime? end { get; set; }
        public int status { get; set; }
        public int progress { get; set; }
        public int type { get; set; }
        public int priority { get; set; }
        public int team_id { get; set; }
        public int estimation { get; set; }
        public int spent { get; set; }
        public int assignment { get; set; }
        public int user_id { get; set; }
        public int questionnaire_id { get; set; }
        public int department_id { get; set; }
        public bool review { get; set; }
        public int task_action_header_id { get; set; }
        public string action_title { get; set; }
        public string action_description { get; set; }
        /// <summary>
        /// No constructor sets source or category. They are filled by update_derived_attributes or
        /// by update_departments, update_persons and update_categories.
        /// </summary>
        public string source { get; set; }
        public string category { get; set; }
        public bool allow_subtasks { get; set; }
        public int create_user { get; set; }
        public bool comment_delete { get; set; }
        public string store { get; set; }
        
        public List<MyTask> subtasks { get; set; }
        public List<MyTaskHistory> history { get; set; }
        public List<MyTaskComment> comments { get; set; }


        /// <summary>
        /// Derives source and category with one query each per task. With department_id 0, source
        /// is the creator's first and last name joined by a space from the person table; otherwise
        /// it is the department's description. category is the description of the category joined
        /// to the task's action header. FirstOrDefault leaves null when no row matches.
        /// </summary>
        internal void update_derived_attributes(Binarytree.Data.SQLExecuteTrans data) {
            if (this.department_id == 0)
            {
                this.source = data.Query<string>(@"select first_name || ' ' || last_name from person where person_id = " + this.create_user.ToString()).FirstOrDefault();
            }
            else
            {
                this.source = data.Query<string>(@"select description from company_department where id = " + this.department_id.ToString()).FirstOrDefault();
            }
            this.category = data.Query<string>(@"select c.description from task_action_header a left join task_action_category c on c.id = a.category where a.task_action_id = " + this.task_action_header_id.ToString()).FirstOrDefault();
        }

        /// <summary>
        /// Bulk counterpart of the department branch of update_derived_attributes, where result
        /// maps department id to description. Tasks with department_id 0 are left for
        /// update_persons.
        /// </summary>
        public void update_departments(Dictionary<int, string> result)
        {
            if (this.department_id == 0)
                return;

            // A key that is not present yields the default pair, so source becomes null instead of
            // throwing; for example, a department_id of 7 absent from result sets source to null.
            this.source = result.FirstOrDefault(r => r.Key == this.department_id).Value;
        }

        /// <summary>
        /// Handles tasks without a department: result maps person id to name and is looked up by
        /// create_user. An absent key likewise sets source to null.
        /// </summary>
        public void update_persons(Dictionary<int, string> result)
        {
            if (this.department_id != 0)
                return;

            this.source = result.FirstOrDefault(r => r.Key == this.create_user).Value;
        }

        /// <summary>
        /// Looks up the category text by task_action_header_id. Unlike the source methods, an
        /// absent key gives an empty string, not null.
        /// </summary>
        public void update_categories(Dictionary<int, string> result)
        {
            this.category = result.Where(r => r.Key == this.task_action_header_id).Select(r => r.Value).FirstOrDefault() ?? string.Empty;
        }
    }

    public class MyTaskCategory {
        public MyTaskCategory(SELMELIN.POCOs.Company.TaskActionCategory category) {
            this.id = category.id;
            this.code = category.code;
            this.description = category.description;
            this.deleted = category.is_deleted;
        }

        public int id { get; private set; }
        public string code { get; private set; }
        public string description { get; private set; }

        public bool deleted { get; private set; }
    }

    /// <summary>
    /// last_update becomes the comment date, and the author's names are joined with one space, so a
    /// null last name leaves a trailing space.
    /// </summary>
    public class MyTaskComment {
        public MyTaskComment(SELMELIN.POCOs.Tasks.TaskCommentDTO comment) {
            this.id = comment.record_id;
            this.task_id = comment.task_id;
            this.date = comment.last_update;
            this.comment = comment.comment;
            this.user_id = comment.person_id;
            this.user = string.Format("{0} {1}", comment.first_name, comment.last_name);
        }

        public int id { get; private set; }
        public int task_id { get; private set; }
        public DateTime date { get; private set; }
        public string comment { get; private set; }
        public int user_id { get; private set; }
        public string user { get; private set; }

    }

    /// <summary>
    /// Joins first and last name into user the same way as MyTaskComment.
    /// </summary>
    public class MyTaskHistory {
        public MyTaskHistory(SELMELIN.POCOs.Tasks.TaskHistoryDTO history) {
            this.id = history.record_id;
            this.user = string.Format("{0} {1}", history.first_name, history.last_name);
            this.date = history.action_date;
            this.type = history.action_type;
            this.extras = history.extras;
            this.code = history.code;
            this.description = history.description;
        }

        public int id { get; private set; }
        public string user { get; private set; }
        public DateTime date { get; private set; }
        public int type { get; private set; }
        public string extras { get; private set; }
        public string code { get; private set; }
        public string description { get; private set; }
    }

    public class MyTaskMin {
        public MyTaskMin() { }

        public MyTaskMin(SELMELIN.POCOs.Tasks.Task t) {
            this.assignee = t.assignee_person_id;
            this.answer_id = t.created_by_answer_id;
            this.title = t.title;
            this.description = t.description;
            this.estimated = t.estimated_time;
            // days is the whole-day gap between release_date and deadline, truncated toward zero.
            // For example, 3 days 20 hours gives 3, and a deadline before the release date gives a
            // negative count. If either date is null, days stays 0.
            if (t.deadline.HasValue && t.release_date.HasValue) {
                this.days = (t.deadline.Value - t.release_date.Value).Days;
            }
        }
        public int assignee { get; set; }
        public int answer_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int estimated { get; set; }
        public int days { get; set; }
        public bool editable { get; set; }
    }

    /// <summary>
    /// Search parameters for the task list; user, company, team, language and data come from
    /// RequestInfo.
    /// </summary>
    public class MyTaskSearchRequest : SELMELIN.POCOs.Mobile.Data.RequestInfo {
        public SortType sort { get; set; }
        public bool sort_ascending { get; set; }
        public DateSearch search_type { get; set; }
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        public string task { get; set; }
        public string action { get; set; }
        public Enums.TaskPriority priority { get; set; }
        public int department_id { get; set; }
        public int category_id { get; set; }
        /// <summary>
        /// page and size are nullable, so their absence can be told apart from 0.
        /// </summary>
        public int? page { get; set; }
        public int? size { get; set; }

        public enum SortType {
            DueDate = 0,
            StartDate = 1,
            Priority = 2
        }

        /// <summary>
        /// Invalid is 0, so a request that never sets search_type reads as Invalid.
        /// </summary>
        public enum DateSearch {
            Invalid = 0,
            Start = 10,
            Deadline = 20
        }
    }
}
