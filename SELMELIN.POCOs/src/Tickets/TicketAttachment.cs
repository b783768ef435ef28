/*
 * Stored ticket attachment that holds the whole file in memory as bytes and is flagged public or
 * private. The upload constructor takes the name and extension from the posted file name, then
 * reads the request stream once to fill file_data.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.Tickets
{
    public class TicketAttachment : IObjectWithState
    {
        #region DataBinding
        [Key]
        public int record_id { get; set; }
        public int ticket_id { get; set; }
        public string file_extension { get; set; }
        public byte[] file_data { get; set; }
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_private { get; set; }
        #endregion Model
        #region Context
        [IgnoreMap]
        public State State { get; set; }
        #endregion
        public TicketAttachment() { }
        /// <summary>
        /// this constructor is used to create a TicketAttachment object with the field we need.
        /// Since we created the attachment from the form, we can extract the data from there
        /// </summary>
        /// <param name="file"></param>
        /// <param name="ticket_id"></param>
        /// <param name="is_private"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        public TicketAttachment(HttpPostedFile file,
                                int ticket_id,
                                bool is_private,
                                int personID,
                                int companyID)
        {
            // The name is cut after the last backslash, so a client-sent full path keeps only the
            // file part. For C:\docs\a.pdf, LastIndexOf gives 7, plus 1 is 8, and Substring(8, 13
            // - 8) yields a.pdf. With no backslash the index is -1 + 1 = 0, and the name is kept
            // whole.
            string name = file.FileName;
            int lastIndexOf = file.FileName.LastIndexOf(@"\") + 1;
            if (lastIndexOf > 0)
            {
                name = file.FileName.Substring(lastIndexOf,
                                               file.FileName.Length -
                                               lastIndexOf);
            }
            this.ticket_id = ticket_id;
            // The extension is the text after the last dot, without the dot: a.tar.gz gives gz,
            // and a name with no dot gives the whole name.
            this.file_extension = file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
            this.file_name = name;
            this.create_user = personID;
            this.last_user = personID;
            this.company_id = companyID;
            this.is_private = is_private;
            // Disposing the BinaryReader also closes file.InputStream, so the upload stream cannot
            // be read again after this. record_id, create_date and last_update keep their
            // defaults.
            using (System.IO.BinaryReader reader = new System.IO.BinaryReader(file.InputStream))
            {
                this.file_data = reader.ReadBytes(file.ContentLength);
            }
        }
    }
}
