/*
 * Carries one response to a task: the task id, the response text and an integer status.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.Tasks
{
    public class CompanyTaskUserResponse 
    {
        public int task_id { get; set; }
        public string response { get; set; }
        public int status { get; set; }
    }
    
}
