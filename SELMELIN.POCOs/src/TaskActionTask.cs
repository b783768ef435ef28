/*
 * Holds one template task of an action, together with its subtasks, allowed file types, reminders
 * and roles, and turns it into the distributed Tasks.Task rows that carry the work.
 * UpdateCalculatedFields rolls subtask weight and time up into a top-level task. setDeepState
 * marks a whole template tree for persistence. IsTaskActionTaskValid looks a task or subtask up
 * inside a TaskAction and checks its required fields. ConvertToDistributedTask builds one Task,
 * for the template itself or for one given subtask, expands its file types into required-feedback
 * rows and then calls GetRequiredFiles on those rows to build the upload filter pattern.
 */
namespace SELMELIN.POCOs
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using BTInfra.Data;
    using AutoMapper;
    using SELMELIN.POCOs.Tasks;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Template task defined on an action; ConvertToDistributedTask turns it into the real
    /// Tasks.Task rows.
    /// </summary>
    [Serializable]
    public  class TaskActionTask : IObjectWithState
    {
        /// <summary>
        /// The key of the template; ConvertToDistributedTask copies it into task_template_id, so
        /// each distributed task points back to the template or subtask it came from.
        /// </summary>
        [Key]
        public int task_id { get; set; }

        public string title { get; set; }

        public string description { get; set; }

        /// <summary>
        /// Zero marks a top-level task; UpdateCalculatedFields only aggregates for those.
        /// </summary>
        public int parent_task_id { get; set; }

        public int task_action_id { get; set; }

        /// <summary>
        /// For a top-level task that has subtasks, this value is replaced by the sum of the subtask
        /// weights when UpdateCalculatedFields runs.
        /// </summary>
        public int weight { get; set; }

        /// <summary>
        /// A top-level distributed task takes the sum of its subtasks' times, or this value when
        /// there are no subtasks; a subtask task copies its own value unchanged.
        /// </summary>
        public int estimated_time { get; set; }

        /// <summary>
        /// Zero counts as unset and fails IsTaskActionTaskValid; the FileUpload value also makes
        /// completion_object_id flow into questionnaire_id on the top-level task.
        /// </summary>
        public int completion_type { get; set; }

        /// <summary>
        /// visible_from, start_date and due_date are all nullable, and validation passes only when
        /// all three are set; they are copied unchanged, with due_date becoming the task's
        /// deadline.
        /// </summary>
        public DateTime? visible_from { get; set; }

        public DateTime? start_date { get; set; }

        public DateTime? due_date { get; set; }


        /// <summary>
        /// Copied to allow_main_reassignment on the distributed task.
        /// </summary>
        public bool allow_reassignment { get; set; }

        public bool allow_subtask_creation { get; set; }

        public bool allow_completion_steping { get; set; }

        public bool requires_review { get; set; }

        
        /// <summary>
        /// These audit fields belong to the template only; distributed tasks take create_user and
        /// last_user from the action's last_user and their dates from DateTime.Now.
        /// </summary>
        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        /// <summary>
        /// Distributed tasks and their feedback and reminder rows take company_id from the action,
        /// not from this field.
        /// </summary>
        public int company_id { get; set; }

        public int priority { get; set; }

        /// <summary>
        /// Read only when completion_type is FileUpload, and only for the top-level task, where it
        /// becomes questionnaire_id; otherwise questionnaire_id is 0.
        /// </summary>
        public int completion_object_id { get; set; }

        public int task_type { get; set; }

        /// <summary>
        /// AutoMapper skips the members marked IgnoreMap, so a mapped copy does not get them and
        /// they have to be filled separately.
        /// </summary>
        [IgnoreMap]
        public List<TaskActionTaskRole> Roles { get; set; }        

        /// <summary>
        /// Set by setDeepState; the file type and reminder entries carry their own State as well.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
        
        /// <summary>
        /// Each entry gives a file_type_id; if any entry is ALL_TYPES, ConvertToDistributedTask
        /// ignores the others and expands to every concrete type.
        /// </summary>
        [IgnoreMap]
        public List<TaskActionTaskAllowedFile> allowed_file_types { get; set; }

        /// <summary>
        /// setDeepState recurses through this list, so nested subtasks at any depth are reached,
        /// while UpdateCalculatedFields sums only the direct children.
        /// </summary>
        [IgnoreMap]
        public List<TaskActionTask> subtasks { get; set; }

        /// <summary>
        /// Only entries whose is_selected is true become TaskReminder rows on the distributed task.
        /// </summary>
        [IgnoreMap]
        public List<TaskActionTaskReminderDTO> Reminders { get; set; }

        /// <summary>
        /// For a top-level task with subtasks, weight and estimated_time become the sums over the
        /// subtasks and overwrite any values set directly. Otherwise nothing changes.
        /// </summary>
        public void UpdateCalculatedFields()
        {
            // A subtask, meaning a nonzero parent_task_id, keeps its own values even if it has
            // subtasks, and a null or empty list leaves the top-level values unchanged.
            if(this.parent_task_id == 0 && this.subtasks != null && this.subtasks.Count > 0)
            {
                // Example: subtasks with weights 3 and 5 and times 30 and 45 give weight 8 and
                // estimated_time 75.
                this.weight = this.subtasks.Sum(s => s.weight);
                this.estimated_time = this.subtasks.Sum(s => s.estimated_time);
            }
        }
        /// <summary>
        /// Only the Added state is pushed down to file types, reminders and subtasks, recursively.
        /// Any other state is set on this task alone.
        /// </summary>
        public void setDeepState(BTInfra.Data.State state)
        {
            // The task's own State is set before the Added check, so every call changes at least
            // this node.
            this.State = state;
            if (state == BTInfra.Data.State.Added)
            {
                // A null or empty child list is skipped, so a partly loaded tree does not stop the
                // propagation.
                if(this.allowed_file_types != null && this.allowed_file_types.Count > 0)
                {
                    this.allowed_file_types.ForEach(a => {
                        a.State = state;
                    });
                }

                if (this.Reminders != null && this.Reminders.Count > 0)
                {
                    this.Reminders.ForEach(a => {
                        a.State = state;
                    });
                }

                if (this.subtasks != null && this.subtasks.Count > 0)
                {
                    // Each subtask repeats the same steps, so its own file types, reminders and
                    // subtasks are also marked Added.
                    this.subtasks.ForEach(sb => {
                        sb.setDeepState(state);
                    });
                }
            }
        }

        /// <summary>
        /// Builds the upload filter pattern from the feedback file types. A null or empty list
        /// allows every known extension.
        /// </summary>
        public static string GetRequiredFiles(List<TaskRequiredFeedback> feedbacks)
        {
            // Alternatives are joined with "|" into one string and then wrapped in a "*." pattern
            // after the loop.
            string fileExtensions = "";
            if(feedbacks != null && feedbacks.Count > 0)
            {
                // The pattern follows the order of the list, so PDF then PNG gives "pdf|png" and
                // PNG then PDF gives "png|pdf".
                for (int file = 0; file < feedbacks.Count; file++)
                {
                    switch (feedbacks[file].file_type)
                    {
                        case (int)Enums.FileType.PNG:
                            fileExtensions += "png";
                            break;

                        case (int)Enums.FileType.JPEG:                            
                            // Some types add two alternatives so that both common extensions
                            // match, as JPEG does with "jpeg|jpg".
                            fileExtensions += "jpeg|jpg";
                            break;

                        case (int)Enums.FileType.XLSX:
                            fileExtensions += "xlsx|xls";
                            break;

                        case (int)Enums.FileType.PDF:
                            fileExtensions += "pdf";
                            break;

                        case (int)Enums.FileType.DOCX:
                            fileExtensions += "doc|docx";
                            break;

                        case (int)Enums.FileType.PPTX:
                            fileExtensions += "ppt|pptx";
                            break;

                        case (int)Enums.FileType.ODT:
                            fileExtensions += "odt";
                            break;

                        case (int)Enums.FileType.OTT:
                            fileExtensions += "ott";
                            break;

                        case (int)Enums.FileType.ODM:
                            fileExtensions += "odm";
                            break;

                        case (int)Enums.FileType.ODS:
                            fileExtensions += "ods";
                            break;

                        case (int)Enums.FileType.OTS:
                            fileExtensions += "ots";
                            break;

                        case (int)Enums.FileType.ODG:
                            fileExtensions += "odg";
                            break;

                        case (int)Enums.FileType.OTG:
                            fileExtensions += "otg";
                            break;

                        case (int)Enums.FileType.ODP:
                            fileExtensions += "odp";
                            break;

                        case (int)Enums.FileType.OTP:
                            fileExtensions += "otp";
                            break;

                        case (int)Enums.FileType.ODF:
                            fileExtensions += "odf";
                            break;

                        case (int)Enums.FileType.ODC:
                            fileExtensions += "odc";
                            break;

                        case (int)Enums.FileType.ODB:
                            fileExtensions += "odb";
                            break;

                        case (int)Enums.FileType.MP4:
                            fileExtensions += "mp4";
                            break;
                            
                        case (int)Enums.FileType.MOV:
                            fileExtensions += "mov";
                            break;
                            
                        // An unknown type adds nothing, but the separator below is still added, so
                        // the result can contain "||" or a trailing "|".
                        default:
                            fileExtensions += string.Empty;
                            break;
                    }

                    // Separator goes between entries only, never after the last one.
                    if (file < (feedbacks.Count - 1))
                    {
                        // Example: a list of PNG then PDF builds "png|pdf" here before wrapping.
                        fileExtensions += "|";
                    }
                }
                // A single "pdf" or "png" becomes "*.pdf" or "*.png". Every other case is wrapped
                // in a group, e.g. jpeg and pdf give "*.(jpeg|jpg|pdf)".
                if(feedbacks.Count == 1)
                {
                    // A bare "*." form is used only when the whole string is exactly "pdf" or
                    // "png"; a single JPEG gives "*.(jpeg|jpg)" and a single MP4 gives "*.(mp4)".
                    if(fileExtensions == "pdf" || fileExtensions == "png")
                    {
                        fileExtensions = "*." + fileExtensions;
                    }
                    else
                    {
                        fileExtensions = "*.(" + fileExtensions + ")";
                    }
                }
                else
                {
                    // With several entries the result is always grouped, so PNG and PDF give
                    // "*.(png|pdf)".
                    fileExtensions = "*.(" + fileExtensions + ")";
                }
                
            }
            else
            {
                // This default is returned as a fixed string and is not built from the FileType
                // cases above.
                fileExtensions = "*.(jpg|jpeg|png|xls|xlsx|pdf|doc|docx|ppt|pptx|odt|ott|odm|ods|ots|odg|otg|odp|otp|odf|odc|odb|mp4|mov)";
            }
            return fileExtensions;
        }

        /// <summary>
        /// Checks that the task (or, when IsSubtask is set, its subtask) has a title, all three
        /// dates, and a non-zero completion type. The lookups use FirstOrDefault without a null
        /// check, so an unmatched id throws NullReferenceException.
        /// </summary>
        public bool IsTaskActionTaskValid(TaskAction taskAction,int taskActionTaskID,int taskActionSubtaskID = 0,bool IsSubtask=false)
        {
            // The template is found by task_id among taskAction.Tasks, not taken from this
            // instance, so the method checks whichever task the ids name.
            var matchingTask = taskAction.Tasks.Where(x => x.task_id == taskActionTaskID).FirstOrDefault();
            // This placeholder is read only on the IsSubtask path, where the lookup below replaces
            // it.
            var matchingSubtask = new TaskActionTask();
            if (IsSubtask)
            {
                // Subtasks are searched only inside the matched parent's list, so both ids must
                // match for the check to run.
                matchingSubtask = matchingTask.subtasks.Where(x => x.task_id == taskActionSubtaskID).FirstOrDefault();
                // Whitespace-only titles fail this check in the same way as empty ones.
                if (!string.IsNullOrWhiteSpace(matchingSubtask.title) &&
                    matchingSubtask.visible_from != null &&
                    matchingSubtask.start_date != null &&
                    matchingSubtask.due_date != null &&
                    matchingSubtask.completion_type != 0)
                {
                    return true;
                }
                return false;
            }
            // Without IsSubtask the taskActionSubtaskID argument is ignored and the parent's own
            // fields are checked.
            if (!string.IsNullOrWhiteSpace(matchingTask.title) &&
                matchingTask.visible_from != null &&
                matchingTask.start_date != null &&
                matchingTask.due_date != null &&
                matchingTask.completion_type != 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Creates the distributed task from this template, or from the subtask argument when
        /// isSubtask is set. uniqueTaskID is passed by value, so its decrement is not seen by the
        /// caller.
        /// </summary>
        public POCOs.Tasks.Task ConvertToDistributedTask(TaskAction taskAction,int uniqueTaskID, bool isSubtask,TaskActionTask subtask = null,int parent_task_id = 0)
        {
            // Both branches assign this, so the method returns a task unless an exception is
            // thrown first.
            POCOs.Tasks.Task retTsk = null;
            // Starts empty and is filled by the ALL expansion or replaced by the one-to-one
            // mapping.
            List<TaskRequiredFeedback> feedBackRequired = new List<TaskRequiredFeedback>();
            if (!isSubtask)
            {
                // Used only on the top-level path; a subtask task takes its time straight from the
                // subtask.
                int estTime = 0;
                // Follows the same rule as UpdateCalculatedFields: subtask times are summed when
                // present, otherwise the task's own time is used.
                if (this.subtasks != null && this.subtasks.Count > 0)
                {
                    // Example: subtasks of 30 and 45 give 75, whatever value this template holds.
                    estTime = this.subtasks.Sum(x => x.estimated_time);
                }
                else
                {
                    estTime = this.estimated_time;
                }
                // When ALL is selected, every concrete file type except ALL itself is expanded
                // into its own required-feedback row. allowed_file_types must not be null here.
                bool isAll = allowed_file_types.Select(x => x.file_type_id).ToList().Contains((int)Enums.FileType.ALL_TYPES);
                // When ALL is present, the number of feedback rows is the count of FileType
                // members minus one, no matter how many entries allowed_file_types has.
                if (isAll)
                {
                    // Enum.GetValues lists the declared FileType members in ascending value order,
                    // so the rows and the pattern built from them follow that order.
                    foreach (var allowedFileType in Enum.GetValues(typeof(Enums.FileType)))
                    {
                        if((int)allowedFileType != (int)Enums.FileType.ALL_TYPES)
                        {
                            feedBackRequired.Add(new TaskRequiredFeedback()
                            {
                                create_user = taskAction.last_user,
                                last_user = taskAction.last_user,
                                company_id = taskAction.company_id,
                                file_type = (int)allowedFileType
                            });
                        }
                    }
                }
                else
                {
                    // One feedback row per allowed entry, so duplicate file_type_id values give
                    // duplicate rows and repeated alternatives in the pattern.
                    feedBackRequired = new List<TaskRequiredFeedback>(allowed_file_types.Select(ft =>
                    new TaskRequiredFeedback()
                    {
                        create_user = taskAction.last_user,
                        last_user = taskAction.last_user,
                        company_id = taskAction.company_id,
                        file_type = ft.file_type_id
                    }));
                }                

                // Reminders are copied only when is_selected is true, and reminder_date is kept as
                // stored. Reminders must not be null.
                retTsk =  new POCOs.Tasks.Task()
                {
                    task_id = uniqueTaskID--,
                    status = (int)Enums.TaskStatus.Assigned,
                    priority = this.priority,
                    release_date = DateTime.Now,
                    task_action_header_id = taskAction.task_action_id,
                    department = taskAction.department,
                    create_date = DateTime.Now,
                    create_user = taskAction.last_user,
                    last_update = DateTime.Now,
                    last_user = taskAction.last_user,
                    company_id = taskAction.company_id,
                    limitations = string.Empty,
                    tags = string.Empty,
                    title = this.title,
                    description = this.description?.Replace("../", "/"),
                    start_date = this.start_date,
                    deadline = this.due_date,
                    visible_from = this.visible_from,
                    parent_task_id = 0,
                    estimated_time = estTime,
                    completion_type = this.completion_type,
                    questionnaire_id = (this.completion_type == (int)Enums.CompletionType.FileUpload) ? this.completion_object_id : 0,
                    allow_main_reassignment = this.allow_reassignment,
                    allow_subtask_creation = this.allow_subtask_creation,
                    allow_completion_steping = this.allow_completion_steping,
                    is_new = true,
                    is_not_subtask = true,
                    requires_review = this.requires_review,
                    task_type = this.task_type,
                    task_template_id = this.task_id,
                    RequiredFeedBacks = feedBackRequired,
                    Reminders = new List<TaskReminder>(this.Reminders.Where(y => y.is_selected == true).Select(ft =>
                    new TaskReminder()
                    {
                        create_user = taskAction.last_user,
                        last_user = taskAction.last_user,
                        company_id = taskAction.company_id,
                        reminder_date = ft.reminder_date,
                        reminder_id = ft.reminder_id,
                        is_reminder_sent = false
                    })),
                    required_file_type = GetRequiredFiles(feedBackRequired)
                };

                
            }
            else
            {
                // The subtask path mirrors the file-type expansion above, using the subtask's own
                // lists.
                List<TaskRequiredFeedback> SbfeedBackRequired = new List<TaskRequiredFeedback>();

                // On this path subtask must be given and its allowed_file_types and Reminders
                // lists must be set, because they are read without a null check.
                bool isAll = subtask.allowed_file_types.Select(x => x.file_type_id).ToList().Contains((int)Enums.FileType.ALL_TYPES);
                if (isAll)
                {
                    foreach (var allowedFileType in Enum.GetValues(typeof(Enums.FileType)))
                    {
                        if ((int)allowedFileType != (int)Enums.FileType.ALL_TYPES)
                        {
                            SbfeedBackRequired.Add(new TaskRequiredFeedback()
                            {
                                create_user = taskAction.last_user,
                                last_user = taskAction.last_user,
                                company_id = taskAction.company_id,
                                file_type = (int)allowedFileType
                            });
                        }
                    }
                }
                else
                {
                    SbfeedBackRequired = new List<TaskRequiredFeedback>(subtask.allowed_file_types.Select(ft =>
                    new TaskRequiredFeedback()
                    {
                        create_user = taskAction.last_user,
                        last_user = taskAction.last_user,
                        company_id = taskAction.company_id,
                        file_type = ft.file_type_id
                    }));
                }                

                // The subtask task is linked through the parent_task_id argument, marked
                // is_not_subtask false, and its description has "../" replaced by "/", so
                // "../img/a.png" becomes "/img/a.png"; the caller must pass a different
                // uniqueTaskID for each call, since each task takes the value it is given.
                retTsk = new POCOs.Tasks.Task()
                {
                    task_id = uniqueTaskID--,
                    status = (int)Enums.TaskStatus.Assigned,
                    priority = subtask.priority,
                    is_new = true,
                    release_date = DateTime.Now,
                    task_action_header_id = taskAction.task_action_id,
                    department = taskAction.department,
                    create_date = DateTime.Now,
                    create_user = taskAction.last_user,
                    estimated_time = subtask.estimated_time,
                    last_update = DateTime.Now,
                    last_user = taskAction.last_user,
                    company_id = taskAction.company_id, 
                    limitations = string.Empty,
                    tags = string.Empty,
                    title = subtask.title,
                    description = subtask.description?.Replace("../", "/"),
                    start_date = subtask.start_date,
                    deadline = subtask.due_date,
                    visible_from = subtask.visible_from,
                    parent_task_id = parent_task_id,
                    completion_type = subtask.completion_type,
                    allow_main_reassignment = subtask.allow_reassignment,
                    allow_subtask_creation = subtask.allow_subtask_creation,
                    allow_completion_steping = subtask.allow_completion_steping,
                    is_not_subtask = false,
                    requires_review = subtask.requires_review,
                    task_type = this.task_type,
                    task_template_id = subtask.task_id,
                    RequiredFeedBacks = SbfeedBackRequired,
                    Reminders = new List<TaskReminder>(subtask.Reminders.Where(y => y.is_selected == true).Select(ft =>
                    new TaskReminder()
                    {
                        create_user = taskAction.last_user,
                        last_user = taskAction.last_user,
                        company_id = taskAction.company_id,
                        reminder_date = ft.reminder_date,
                        reminder_id = ft.reminder_id,
                        is_reminder_sent = false
                    })),
                    required_file_type = GetRequiredFiles(SbfeedBackRequired)
                };
            }
            // The caller gets a new Task that is not yet linked to any collection; the top-level
            // task has parent_task_id 0, and a subtask task has the parent id it was given.
            return retTsk;
        }
    }
}
