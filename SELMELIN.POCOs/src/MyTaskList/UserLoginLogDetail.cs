/*
 * Detail view of a login event with the same fields as UserLoginLog; the two classes convert into
 * each other through their constructors.
 */
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.MyTaskList
{
    public class UserLoginLogDetail
    {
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

        public UserLoginLogDetail() { }

        /// <summary>
        /// Copies the same subset as UserLoginLog's constructor, so email, first_name, last_name
        /// and username are null after converting from an entity.
        /// </summary>
        public UserLoginLogDetail(UserLoginLog data)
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
