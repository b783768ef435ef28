/*
 * A serializable record that links a task action task to a role, with audit fields and a company
 * id; the State property fulfils IObjectWithState and is the only member marked [Ignore].
 */
using System;
using System.Linq.Expressions;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
    [Serializable]
    public class TaskActionTaskRole : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_action_task_id { get; set; }
        public int role_id { get; set; }
        public int task_action_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }


        [Ignore]
        public State State { get; set; }
    }
}
