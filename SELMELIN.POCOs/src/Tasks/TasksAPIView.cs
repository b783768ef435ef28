/*
 * Groups transfer shapes for a task API: a paged list of task rows and its request, a detailed
 * task with files and nested subtasks, feedback file uploads, and inputs to create or assign a
 * task. None has logic beyond two empty constructors.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;


namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// Has only an empty constructor and no members, so its instances carry no data.
    /// </summary>
    public class TaskApiView
    {
        public TaskApiView()
        {

        }
    }
    /// <summary>
    /// A page of task rows with a sync date and a permission flag; count is a separate field and
    /// nothing here ties it to data.Count.
    /// </summary>
    public class TaskByPagiDTO
    {
        public DateTime syncDate { get; set; }

        public int count { get; set; }

        public bool permission { get; set; }

        public List<testDtoAlldata> data { get; set; }

    }
    /// <summary>
    /// One task row. assignment_type and code are long, while the ids are int. status_id is a
    /// string beside the integer status. The dates are nullable, so missing ones stay null.
    /// </summary>
    public class testDtoAlldata
    {
        public bool dropbox_taken { get; set; }

        public long assignment_type { get; set; }
        public long code { get; set; }
        public int task_id { get; set; }
        public int task_action_id { get; set; }
        public string title { get; set; }
        public string quick_response { get; set; }
        public int priority { get; set; }
        public int completion_type { get; set; }
        public int status { get; set; }
        public string status_id { get; set; }
        public DateTime? start_date { get; set; }

        public int create_user { get; set; }

        public int user_id { get; set; }

        public DateTime? due_date { get; set; }
    }

    /// <summary>
    /// Paging request holding string status filters, a date, page number, page size and store; date
    /// is not nullable, so an unset value is DateTime.MinValue.
    /// </summary>
    public class pagingDto
    {
        public string basestatus { get; set; }
        public string status { get; set; }
        public DateTime date { get; set; }
        public int page_no { get; set; }
        public int page_size { get; set; }
        public int store_id {
            get; set;
        }

    }

    /// <summary>
    /// Task detail with long ids and a string priority, unlike the int used by other shapes.
    /// Attachments sit in files and feedback_files, and Subtask nests the same type.
    /// </summary>
    public class taskdetailDTOMobile
    {
        public string department { get; set; }
        public bool dropbox_taken { get; set; }
        public long assignment_type { get; set; }
        public long code { get; set; }
        public long task_action_id { get; set; }
        public long task_id { get; set; }
        public long store_id { get; set; }
        public string title { get; set; }
        public int status { get; set; }
        public string status_name { get; set; }
        public DateTime? start_date { get; set; }
        public string description { get; set; }
        public string description2 { get; set; }
        public DateTime? due_date { get; set; }
        public string Action { get; set; }
        public string priority { get; set; }
        public long completion_type { get; set; }
        public string quick_responce { get; set; }
        public long questionnaire_id { get; set; }
        public bool permission { get; set; }
        public bool assigned_to_me { get; set; }

        public int create_user { get; set; }

        public int user_id { get; set; }

        public string required_file_type { get; set; }

        public List<FileDTO> files { get; set; }
        public List<FileDownload> feedback_files { get; set; }

        /// <summary>
        /// Recursive: each subtask can hold its own Subtask list, and the list stays null until
        /// assigned.
        /// </summary>
        public List<taskdetailDTOMobile> Subtask { get; set; }

        /// <summary>
        /// Ignores model and sets nothing, so the result equals one from the parameterless
        /// constructor.
        /// </summary>
        public taskdetailDTOMobile(taskdetailDTOMobile model)
        {
        }
        public taskdetailDTOMobile()
        {
            
        }


    }

    /// <summary>
    /// Points to an attachment by record id and URL; FileDownload below names a feedback file by id
    /// only.
    /// </summary>
    public class FileDTO
    {
        public int record_id { get; set; }
        public string attachmentUrl { get; set; }
        public string file_name { get; set; }
    }
    public class FileDownload
    {
        public int feedback_id { get; set; }
        public string file_name { get; set; }
    }
    public class DepartmentDto
    {
        public string description { get; set; }
    }
    public class StatusDTO
    {
        public int status { get; set; }
    }

    /// <summary>
    /// Uploads feedback files for one task; each item holds File_content as a string and a
    /// File_name.
    /// </summary>
    public class CompanyTaskfeedbackImageListViewmodel
    {
        public List<CompanyTaskfeedbackImageViewmodel> Files { get; set; }
        public int task_id { get; set; }
    }

    public class CompanyTaskfeedbackImageViewmodel
    {
        public string File_content { get; set; }
        public string File_name { get; set; }
    }

    /// <summary>
    /// Input to create a task. The deadline is nullable, chosen_assignees holds int ids, and an
    /// unset parent_task_id reads as 0.
    /// </summary>
    public class TaskCreateDTO
    {
        public string title { get; set; }

        public string description { get; set; }

        public int assignment_type { get; set; }

        public int estimated_time { get; set; }

        public int store_id { get; set; }

        public int priority { get; set; }

        public DateTime? deadline { get; set; }

        public int create_user { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public List<FileUploadBycreatetaskDTO> Materials { get; set; }

        public BTInfra.Data.State State { get; set; }

        public List<int> chosen_assignees { get; set; }

        public int parent_task_id { get; set; }
    }

    public class FileUploadBycreatetaskDTO
    {
        public string File_content { get; set; }
        public string File_name { get; set; }

    }

    /// <summary>
    /// Repeats most TaskCreateDTO fields but adds task_id, assigned_to_me and working_today and
    /// drops parent_task_id; the two types share no base.
    /// </summary>
    public class TaskAssigniDTO
    {
        public string title { get; set; }

        public string description { get; set; }

        public int assignment_type { get; set; }

        public int estimated_time { get; set; }

        public int store_id { get; set; }

        public int priority { get; set; }

        public DateTime? deadline { get; set;}

        public int create_user { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public List<FileUploadBycreatetaskDTO> Materials { get; set; }

        public BTInfra.Data.State State { get; set; }

        public bool assigned_to_me { get; set; }

        public int task_id { get; set; }

        public List<int> chosen_assignees { get; set; }

        public bool working_today { get; set; }
    }
}
