/*
 * Records a person seeing a task comment: the comment and person ids, the company, the seen date
 * and a table_id. Its State carries no [IgnoreMap].
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using BTInfra.Data;
using System;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.Tasks
{
    public class TaskCommentReadByUser : IObjectWithState
    {
        public int table_id { get; set; }
        public int person_id { get; set; }
        public int comment_id { get; set; }
        public int company_id { get; set; }
        public DateTime seen_date { get; set; }
        public State State { get; set; }
    }

}
