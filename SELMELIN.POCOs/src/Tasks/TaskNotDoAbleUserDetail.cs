using System.Collections.Generic;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// What marking not-doable tasks as doable again did: the not-doable comments read, how many
    /// of them were newly marked as read, and the comments added.
    /// </summary>
    public class TaskNotDoAbleUserDetail
    {
        public List<TaskNotDoAbleUserReadResult> TaskNotDoAbleUserRead { get; set; }
        public int total_marked_as_read { get; set; }
        public List<TaskCommentDTO> TaskComment { get; set; } = new List<TaskCommentDTO>();
    }
}
