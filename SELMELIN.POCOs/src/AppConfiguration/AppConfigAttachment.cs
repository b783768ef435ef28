/*
 * Holds one uploaded file as a database row that carries a change-tracking State, and builds that
 * row from an HttpPostedFile. The constructor cuts the file name down to its last path part, takes
 * the extension and reads the whole upload into file_data. AppConfigImage is the separate shape
 * that carries a stored image, its attachment id and a success message back to the client.
 */
using System;
using System.Web;
using System.IO;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.AppConfiguration
{
    public class AppConfigAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int appconfig_id { get; set; }
        public string file_extension { get; set; }
        public byte[] file_data { get; set; }
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public int flag { get; set; }

        /// <summary>
        /// AutoMapper skips State, so a mapped object keeps its own State value instead of taking
        /// the source's.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public AppConfigAttachment() { }


        /// <summary>
        /// article_comment_id is stored as appconfig_id.
        /// </summary>
        public AppConfigAttachment(HttpPostedFile file, int article_comment_id, int personID, int companyID, int attachment_id)
        {
            // Drops any client directory, e.g. "C:\pics\logo.png": the last backslash is at 7, so
            // index is 8 and name becomes "logo.png"; with no backslash index is 0 and the whole
            // name stays.
            string name = file.FileName;
            int index = file.FileName.LastIndexOf("\\") + 1;
            if (index > 0)
                name = file.FileName.Substring(index, file.FileName.Length - index);

            this.id = attachment_id;
            this.appconfig_id = article_comment_id;
            // Takes the text after the last dot of the full FileName, e.g. "png"; a name with no
            // dot yields the whole FileName.
            this.file_extension = file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
            this.file_name = name;
            this.create_user = personID;
            this.last_user = personID;
            this.company_id = companyID;
            // flag assigns the property to itself, so it keeps its default of 0.
            this.flag = flag;

            // Reads exactly ContentLength bytes, and disposing the reader also closes the upload's
            // InputStream.
            using (BinaryReader binaryReader = new BinaryReader(file.InputStream))
            {
                this.file_data = binaryReader.ReadBytes(file.ContentLength);
            }
        }
    }

    /// <summary>
    /// Pöco created to be used in the Dto, which returns the image from the database and send to client side
    /// </summary>
    public class AppConfigImage
    {
        public int AttachmentId { get; set; }
        public string Image { get; set; }

        public string Message { get; set; }
        public bool Success { get; set; }
    }
}
