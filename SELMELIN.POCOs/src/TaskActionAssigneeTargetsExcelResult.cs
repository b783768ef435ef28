/*
 * Carries a result: the response and message strings start empty and both lists start allocated,
 * so callers can append row messages and integer results without null checks.
 */
namespace SELMELIN.POCOs
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class TaskActionAssigneeTargetsExcelResult
    {
        public string response = "";
        public string message = "";
        public List<string> row_messages = new List<string>();
        public List<int> responseResult = new List<int>();
    }
}
