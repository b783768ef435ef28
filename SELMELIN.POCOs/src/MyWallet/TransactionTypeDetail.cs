/*
 * Transfer form of a transaction type with the 13 fields of TransactionType and no key attribute
 * or state. Its constructor mirrors TransactionType's, so the two classes and both constructors
 * must gain or lose fields together.
 */
using System;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class TransactionTypeDetail
    {
        #region DataProperties
        public int id  { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int module_id { get; set; }
        public int Operator { get; set; }
        public Boolean is_active { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public Boolean is_deleted { get; set; }
        public string comment { get; set; }
        #endregion

        #region Constructors

        public TransactionTypeDetail()
        { }

        /// <summary>
        /// Copies every field, and the source's State has no counterpart here and is dropped. A
        /// null data throws NullReferenceException.
        /// </summary>
        public TransactionTypeDetail(TransactionType data)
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
