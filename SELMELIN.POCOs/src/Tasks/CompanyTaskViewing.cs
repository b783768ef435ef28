/*
 * Two request shapes with identical fields: task id, comments and store id. They differ only by
 * type name.
 */
namespace SELMELIN.POCOs.Tasks
{
    public class TaskcannotbedoneDTO
    {
        public int task_id { get; set; }
        public string comments { get; set; }
        public int Storeid { get; set; }


    }
    public class TaskcanbedoneDTO
    {
        public int task_id { get; set; }
        public string comments { get; set; }
        public int Storeid { get; set; }
    }
}
