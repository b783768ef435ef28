/*
 * Entity form of a transaction type. It holds a module id, an integer Operator, an active flag, a
 * comment and audit fields, and carries a BTInfra state that AutoMapper skips. Paired copy
 * constructors here and in TransactionTypeDetail move the same 13 data fields between the two
 * forms.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class TransactionType:IObjectWithState
    {


        #region DataProperties
        [Key]
        public int id  { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int module_id { get; set; }
        /// <summary>
        /// Spelled with a capital O in both this class and TransactionTypeDetail, and both
        /// constructors copy it under that name.
        /// </summary>
        public int Operator { get; set; }
        public Boolean is_active { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public Boolean is_deleted { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// AutoMapper skips State, so a mapped destination keeps its own value.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
        #endregion

        #region Constructors

        public TransactionType()
        { }

        /// <summary>
        /// Copies all 13 fields. State stays at its default. A null data throws
        /// NullReferenceException.
        /// </summary>
        public TransactionType(TransactionTypeDetail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.description = data.description;
            this.module_id = data.module_id;
            this.Operator = data.Operator;
            this.is_active = data.is_active;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.comment = data.comment;
        }
        #endregion


    }
}
