/*
 * A serializable record that ties a person to a task action as a watcher, with a description,
 * audit fields, a company id and two email flags; State fulfils IObjectWithState.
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
    public class TaskActionWatcher : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_action_id { get; set; }
        public int person_id { get; set; }
        public string description { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool email_action_live { get; set; }
        public bool email_action_midlife { get; set; }

        /// <summary>
        /// AutoMapper's IgnoreMap makes it skip State as a destination member, so a mapping never
        /// sets it.
        /// </summary>
        [AutoMapper.IgnoreMap]
        public State State { get; set; }
    }
}
