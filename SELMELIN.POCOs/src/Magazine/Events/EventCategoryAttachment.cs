/*
 * Holds an event category's uploaded file as an entity row, plus a small result shape for category
 * images. The upload constructor takes a posted file and the ids to store. It strips any
 * backslash-separated folder path from the name, takes the extension from the text after the last
 * dot, and reads the whole body into file_data. EventCategoryImage carries only an attachment id,
 * an image string, a message and a success flag.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.IO;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class EventCategoryAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int event_category_id { get; set; } 
        public string file_extension { get; set; } 
        public byte[] file_data { get; set; } 
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }

        [IgnoreMap]
        public State State { get; set; }
        public EventCategoryAttachment() { }

        public EventCategoryAttachment(HttpPostedFile file,int category_id,int personID,int companyID,int attachment_id)
        {
            var filename = file.FileName;

            // LastIndexOf gives -1 when there is no backslash, so LastIndex becomes 0 and the name
            // is kept. For C:\docs\a.pdf the last backslash is at 7, so LastIndex is 8 and
            // filename becomes a.pdf.
            int LastIndex = file.FileName.LastIndexOf("\\") + 1;
            if (LastIndex > 0)
            {
                filename = file.FileName.Substring(LastIndex, file.FileName.Length - LastIndex);
            }

            this.id = attachment_id;
            this.event_category_id = category_id;
            // Uses the text after the last dot of the full FileName, so a.tar.gz gives gz. A name
            // with no dot yields the whole FileName, including any path.
            this.file_extension = file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
            this.file_name = filename;
            this.create_user = personID;
            this.last_user = personID;
            this.company_id = companyID;

            // Reads exactly ContentLength bytes. Disposing the BinaryReader also closes
            // file.InputStream, so the posted stream cannot be read again afterwards. create_date
            // and last_update are not set in this constructor and keep default(DateTime).
            using (var binaryReader = new BinaryReader(file.InputStream))
            {
                this.file_data = binaryReader.ReadBytes(file.ContentLength);
            }
        }
    }

    public class EventCategoryImage
    {
        public int AttachmentId { get; set; }
        public string Image { get; set; }
        public string Message { get; set; }
        public bool Success { get; set; }

        public EventCategoryImage() { }
    }
}
