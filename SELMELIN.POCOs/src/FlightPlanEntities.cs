/*
 * Two serializable records that link a task action to a role. TaskActionReAssigner also carries a
 * category and a role code, while TaskActionReviewer holds only the role and its description. Both
 * implement IObjectWithState, and each State is tagged with AutoMapper's IgnoreMap, so AutoMapper
 * maps the other fields without it.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs
{
    [Serializable]
    public class TaskActionReAssigner : IObjectWithState
    {
        #region Properties

        public int record_id { get; set; }

        public int task_action_id { get; set; }

        public int role_id { get; set; }

        public int category_id { get; set; }

        public string role_code { get; set; }

        public string description { get; set; }

        public string category_description { get; set; }

        public System.DateTime create_date { get; set; }

        public int create_user { get; set; }

        public System.DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        #endregion Properties

        #region Complex Members


        [IgnoreMapAttribute]
        public State State { get; set; }
        #endregion Complex Members
    }

    /// <summary>
    /// Same shape as TaskActionReAssigner without category_id, role_code and category_description.
    /// </summary>
    [Serializable]
    public class TaskActionReviewer : IObjectWithState
    {
        #region Properties

        public int record_id { get; set; }

        public int task_action_id { get; set; }

        public int role_id { get; set; }

        public string description { get; set; }

        public System.DateTime create_date { get; set; }

        public int create_user { get; set; }

        public System.DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        #endregion Properties


        #region Complex Members


        [IgnoreMapAttribute]
        public State State { get; set; }
        #endregion Complex Members
    }
}
