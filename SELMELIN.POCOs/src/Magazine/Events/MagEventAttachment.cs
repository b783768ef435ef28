/*
 * Stores a file uploaded for an event as an entity row, built from a posted file and a set of ids.
 * The upload constructor keeps the name after the last backslash and takes the extension after the
 * last dot. It records the creator, company and a caller-supplied integer flag, and reads the
 * whole body into file_data.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.IO;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class MagEventAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int mag_event_id { get; set; } 
        public string file_extension { get; set; } 
        public byte[] file_data { get; set; } 
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int flag { get; set; }

        [IgnoreMap]
        public State State { get; set; }
        public MagEventAttachment() { }

        public MagEventAttachment(HttpPostedFile file,int category_id,int personID,int companyID,int attachment_id, int flag)
        {
            var filename = file.FileName;

            int LastIndex = file.FileName.LastIndexOf("\\") + 1;
            if (LastIndex > 0)
            {
                filename = file.FileName.Substring(LastIndex, file.FileName.Length - LastIndex);
            }

            this.id = attachment_id;
            // The category_id argument is stored as mag_event_id; this entity has no separate
            // category field.
            this.mag_event_id = category_id;
            this.file_extension = file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
            this.file_name = filename;
            this.create_user = personID;
            this.last_user = personID;
            this.company_id = companyID;
            this.flag = flag;

            // Disposing the BinaryReader closes file.InputStream as well, so the posted stream is
            // used up by this constructor. create_date and last_update keep default(DateTime).
            using (var binaryReader = new BinaryReader(file.InputStream))
            {
                this.file_data = binaryReader.ReadBytes(file.ContentLength);
            }
        }
    }
}
