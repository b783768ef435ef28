namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A row of task_comment_user_read_result: read_id is 0 while the person has not read the comment.
    /// </summary>
    public class TaskNotDoAbleUserReadResult
    {
        public int task_id { get; set; }
        public int status { get; set; }
        public int comment_id { get; set; }
        public int read_id { get; set; }
    }
}
