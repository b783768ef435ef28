/*
 * Entity for one login event, keyed by id, recording the person, company, project, login time, the
 * isMS_Login flag and ms_response text. State is excluded from AutoMapper, and the event converts
 * to and from UserLoginLogDetail through constructors.
 */
using AutoMapper;
using BTInfra;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyTaskList
{
    public class UserLoginLog : IObjectWithState
    {
        [Key]
        public int id { get; set; }

        public string ms_response { get; set; }

        public string email { get; set; }
       
        public string first_name { get; set; }

        public string last_name { get; set; }

        public string username { get; set; }

        public string project_name { get; set; } 

        public int person_id { get; set; }

        public System.DateTime login_time { get; set; }

        public int company_id { get; set; }

        public bool isMS_Login { get; set; }

        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }

        public UserLoginLog() { }

        /// <summary>
        /// Copies only id, ms_response, project_name, person_id, login_time, company_id and
        /// isMS_Login, so email, first_name, last_name and username stay null.
        /// </summary>
        public UserLoginLog(UserLoginLogDetail data)
        {
            id = data.id;
            ms_response = data.ms_response;
            project_name = data.project_name;
            person_id = data.person_id;
            login_time = data.login_time;
            company_id = data.company_id;
            isMS_Login = data.isMS_Login;
       
        }
    }
}
