/*
 * Pairs a stored record, EnteriesTarget, with a plain Detail shape and converts between them by
 * copying property values in each class's constructor. EnteriesTarget implements IObjectWithState
 * and has a Key on id, while EnteriesTarget_Detail has no State and adds a target string. A round
 * trip keeps the shared fields; neither constructor carries State, and building a Detail leaves
 * target unset.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet
{
    public class EnteriesTarget : IObjectWithState
    {
        [Key]
        public int id { get; set;}
        public int mywallet_entries_id { get; set;}
        public int type { get; set;}
        public String target_name { get; set; }
        public int target_type { get; set;}
        public int target_id { get; set;}
        public DateTime create_date { get; set;}
        public int create_user { get; set;}
        public DateTime last_update { get; set;}
        public int last_user { get; set;}
        public int company_id { get; set;}
        public bool is_deleted { get; set;}
        public String person_name { get; set;}
        public String type_name { get; set; }
        public int order_no { get; set; }

        /// <summary>
        /// IgnoreMap tells AutoMapper to skip State, so mapped copies do not bring it along.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }


        /// <summary>
        /// Leaves numbers at 0, flags false, dates at DateTime.MinValue and strings null.
        /// </summary>
        public EnteriesTarget()
        { }

        /// <summary>
        /// Copies each field one by one from the Detail; State is left unset, and the Detail's
        /// target string is dropped because this class has no such field.
        /// </summary>
        public EnteriesTarget(EnteriesTarget_Detail data)
        {
            this.id = data.id;
            this.person_name = data.person_name;
            this.type_name = data.type_name;
            this.target_name = data.target_name;
            this.mywallet_entries_id = data.mywallet_entries_id;
            this.target_type = data.target_type;
            this.target_id = data.target_id;
            this.type = data.type;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.order_no = data.order_no;
        }
    }



    public class EnteriesTarget_Detail  
    {
        public int id { get; set; }
        public int mywallet_entries_id { get; set; }
        public int target_id { get; set; }
       
        public int type { get; set; }
        public String target_name { get; set; }
        public int target_type { get; set; }
        /// <summary>
        /// Not filled by the constructor below, so it remains null unless set afterwards.
        /// </summary>
        public String target { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public String person_name { get; set; }
        public String type_name { get; set; }
        public int order_no { get; set; }

        public EnteriesTarget_Detail()
        { }

        /// <summary>
        /// Reads data directly, so a null argument throws NullReferenceException on the first
        /// property access.
        /// </summary>
        public EnteriesTarget_Detail(EnteriesTarget data)
        {
            this.id = data.id;
            this.mywallet_entries_id = data.mywallet_entries_id;
            this.target_type = data.target_type;
            this.type = data.type;
            this.target_name = data.target_name;
            this.person_name = data.person_name;
            this.type_name = data.type_name;
            this.target_id = data.target_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.order_no = data.order_no;
        }
    }
}
