/*
 * Defines Shopifylog, a log record of an API call keyed by the DataAnnotations Key on id, and
 * ShopifylogDetail, a plain class with the same thirteen data fields. Each has a constructor that
 * copies every field from the other, so values move in either direction. Shopifylog implements
 * IObjectWithState. Neither copy constructor carries State across.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;
namespace SELMELIN.POCOs.ShopifyApp
{
    public class Shopifylog : IObjectWithState 
    {
        [Key]
        public int id { get; set; }
        public string apiurl { get; set; }
        public string action { get; set; }        
        public string payload { get; set; }
        public string calling_app { get; set; }
        /// <summary>
        /// Status_code is stored as a string, so no numeric range is applied here.
        /// </summary>
        public string Status_code { get; set; }
        public DateTime create_date { get; set; }        
        public int create_user { get; set; }        
        public DateTime last_update { get; set; }        
        public int last_user { get; set; }
        public int company_id { get; set; }
        public string remark { get; set; }
        public bool is_deleted { get; set; }

        /// <summary>
        /// Only AutoMapper's IgnoreMap is applied here, not the Ignore attribute the SPIF entities
        /// also put on State.
        /// </summary>
        [IgnoreMap]
        public State State
        {
            get; set;
        }

        /// <summary>
        /// C# drops the implicit parameterless constructor once another one is declared. This empty
        /// constructor keeps new Shopifylog() available.
        /// </summary>
        public Shopifylog()
        {

        }
        /// <summary>
        /// Copies all thirteen fields from a ShopifylogDetail. A null data argument throws
        /// NullReferenceException on the first read, and State keeps its default.
        /// </summary>
        public Shopifylog(ShopifylogDetail data)
        {
            this.id = data.id;
            this.action = data.action;
            this.apiurl = data.apiurl;
            this.payload = data.payload;
            this.calling_app = data.calling_app;
            this.company_id = data.company_id;
            this.Status_code = data.Status_code;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.remark = data.remark;
        }
    }
    public class ShopifylogDetail
    {
        public string apiurl { get; set; }
        public int id { get; set; }
        public string action { get; set; }
        public string payload { get; set; }
        public string calling_app { get; set; }
        public string Status_code { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string remark { get; set; }

        /// <summary>
        /// Kept for the same reason as in Shopifylog: declaring the copy constructor would
        /// otherwise remove parameterless creation.
        /// </summary>
        public ShopifylogDetail()
        {

        }
        /// <summary>
        /// Mirrors the Shopifylog copy constructor. After converting a record to a detail and back,
        /// all thirteen fields match the start, while State does not survive.
        /// </summary>
        public ShopifylogDetail(Shopifylog data)
        {
            this.id = data.id;
            this.action = data.action;
            this.apiurl = data.apiurl;
            this.payload = data.payload;
            this.calling_app = data.calling_app;
            this.company_id = data.company_id;
            this.Status_code = data.Status_code;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.remark = data.remark;
        }
    }
}
