/*
 * Stores an uploaded file with its bytes and audit fields, and offers a lighter view for sending
 * file details without the content. The view's copying constructor fills only the record id, name,
 * extension and attachment info from the entity. The header id, task id and flags are left for the
 * caller to set, and the mapping rules skip them too.
 */
namespace SELMELIN.POCOs
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;
    using BTInfra.Data;
    using AutoMapper;
    public class TaskActionSupportMaterial : IObjectWithState
    {
        [Key]
        public int record_id { get; set; }

        public int task_action_header_id { get; set; }
        
        public string file_name { get; set; }

        public string file_extension { get; set; }

        public byte[] file_data { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted {get;set;} 

        public string smart_attach_info{get;set;}
        
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
    }


    /// <summary>
    /// Under DataContract only the DataMember properties are serialized, so is_action_overview and
    /// State are left out of the serialized form.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TaskActionSupportMaterialView : IObjectWithState
    {
        [Key]
        [DataMember]
        public int record_id { get; set; }
      
        [DataMember]
        public string file_name { get; set; }
      
        [DataMember]
        public string file_extension { get; set; }
      
        [DataMember]
        public bool is_deleted {get;set;} 
      
        [DataMember]
        public string smart_attach_info{get;set;}

        [IgnoreMap]
        [DataMember]
        public int task_action_header_id { get; set; }

        [IgnoreMap]
        [DataMember]
        public int task_id { get; set; }
        
        [IgnoreMap]
        public bool is_action_overview { get; set; }

        [IgnoreMap]
        [DataMember]
        public bool is_action_material { get; set; }

        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }

        public TaskActionSupportMaterialView()
        {
        }

        /// <summary>
        /// is_deleted is not copied and stays false even when the source is marked deleted; a null
        /// argument throws NullReferenceException.
        /// </summary>
        public TaskActionSupportMaterialView(TaskActionSupportMaterial mat)
        {
            this.record_id = mat.record_id;
            this.file_name = mat.file_name;
            this.file_extension = mat.file_extension;
            this.smart_attach_info = mat.smart_attach_info;
        }
    }
}
