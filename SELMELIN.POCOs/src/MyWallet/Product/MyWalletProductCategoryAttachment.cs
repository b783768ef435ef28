/*
 * Turns an uploaded HttpPostedFile into an attachment entity for a product category. It trims any
 * client path from the file name, takes the extension, stamps the owner ids and reads the file's
 * bytes. A small result type carries the attachment id, an image string, a message and a success
 * flag.
 */
using System;
using System.IO;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using System.Web;


namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MyWalletProductCategoryAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int product_category_id { get; set; }
        public string file_extension { get; set; }
        public byte[] file_data { get; set; }
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        public MyWalletProductCategoryAttachment() { }

        /// <summary>
        /// Sets id, names, ids and bytes only. create_date and last_update stay at
        /// DateTime.MinValue until the caller sets them.
        /// </summary>
        public MyWalletProductCategoryAttachment(HttpPostedFile file, int category_id, int personID, int companyID, int attachment_id)
        {
            var filename = file.FileName;
            // Example: for "C:\docs\a.png" the last backslash is at 7, so index is 8 and the name
            // becomes "a.png". When there is no backslash, index is 0 and the full name is kept.
            var index = file.FileName.LastIndexOf("\\") + 1;

            if (index > 0)
            {
                filename = file.FileName.Substring(index, file.FileName.Length - index);
            }

            this.id = attachment_id;
            this.product_category_id = category_id;
            // Splits the untrimmed name on dots and takes the last piece: "a.tar.gz" gives "gz". A
            // name with no dot gives back the whole name.
            this.file_extension = (file.FileName.Split('.'))[file.FileName.Split('.').Length - 1];
            this.file_name = filename;
            this.create_user = personID;
            this.last_user = personID;
            this.company_id = companyID;

            // Reads exactly ContentLength bytes. Disposing the reader also closes
            // file.InputStream, so the upload cannot be read again afterwards.
            using (BinaryReader br = new BinaryReader(file.InputStream))
            {
                this.file_data = br.ReadBytes(file.ContentLength);
            }
        }
    }

    /// <summary>
    /// Reports the outcome of an attachment operation to the caller. Success and Message describe
    /// the result, and AttachmentId and Image identify what was stored.
    /// </summary>
    public class MyWalletProductCategoryAttachmentImage
    {
        public int AttachmentId { get; set; }
        public string Image { get; set; }
        public string Message { get; set; }
        public bool Success { get; set; }

    }
}
