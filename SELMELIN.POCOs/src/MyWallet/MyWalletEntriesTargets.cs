/*
 * Defines a stored target row for a wallet entry, MyWalletEntriesTargets, and its Detail
 * counterpart, which is the element type of the target list on MyWalletEntriesDetail. Both carry
 * the same 14 data fields, and each constructor copies all 14 from the other type. State exists
 * only on the stored type, and AutoMapper skips it through IgnoreMap.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet
{
    public class MyWalletEntriesTargets : IObjectWithState
    {
        [Key]
        public int id { get; set;}
        /// <summary>
        /// Nothing here checks that mywallet_entries_id matches the id of a MyWalletEntriesDetail
        /// whose target list holds this row.
        /// </summary>
        public int mywallet_entries_id { get; set;}
        public int target_id { get; set; }
        public string target_name { get; set; }
        /// <summary>
        /// person_id and target_id are separate ints, each reading 0 when unset.
        /// </summary>
        public int person_id { get; set; }
        public string person_name { get; set; }
        public int type { get; set;}
       
        public DateTime create_date { get; set;}
        public int create_user { get; set;}
        public DateTime last_update { get; set;}
        public int last_user { get; set;}
        public int company_id { get; set;}
        public bool is_deleted { get; set;}
        /// <summary>
        /// order_no is copied as is; neither class sorts or checks it.
        /// </summary>
        public int order_no { get; set; }


        [IgnoreMap]
        public State State { get; set; }


        public MyWalletEntriesTargets()
        { }

        /// <summary>
        /// Copies all 14 fields from data; State is left unset, and a null data throws
        /// NullReferenceException.
        /// </summary>
        public MyWalletEntriesTargets(MyWalletEntriesTargetsDetail data)
        {
            this.id = data.id;
            this.mywallet_entries_id = data.mywallet_entries_id;
            this.target_id = data.target_id;
            this.target_name = data.target_name;
            this.person_id = data.person_id;
            this.person_name = data.person_name;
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



    /// <summary>
    /// Element type of MyWalletEntriesDetail.target; has no Key and no State.
    /// </summary>
    public class MyWalletEntriesTargetsDetail  
    {
        public int id { get; set; }
        public int mywallet_entries_id { get; set; }
        public int target_id { get; set; }
        public string target_name { get; set; }
        public int person_id { get; set; }
        public string person_name { get; set; }
        public int type { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int order_no { get; set; }
        public MyWalletEntriesTargetsDetail()
        { }

        /// <summary>
        /// Copies the same 14 fields back, so a round trip through both constructors keeps every
        /// value except State.
        /// </summary>
        public MyWalletEntriesTargetsDetail(MyWalletEntriesTargets data)
        {
            this.id = data.id;
            this.mywallet_entries_id = data.mywallet_entries_id;
            this.target_id = data.target_id;
            this.target_name = data.target_name;
            this.person_id = data.person_id;
            this.person_name = data.person_name;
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
}
