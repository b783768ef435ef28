/*
 * Represents a file stored against a product category, built straight from an uploaded HTTP file
 * in the same way as the product attachment but without a deletion flag or flag value. A second
 * small type pairs an attachment id and an image string with a message and a success flag.
 */
using System;
using System.IO;
using System.Web;
using System.Runtime.Serialization.Json;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BTInfra.Data;
using AutoMapper;


namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
	public class MyWalletProductCategoryAttachment : IObjectWithState
    {

        [Key]
        public int id { get; set; } // Id (Primary key)
		public int product_category_id { get; set; } // product_category_id
		public string file_extension { get; set; } // file_extension
		public byte[] file_data { get; set; } // file_data
		public string file_name { get; set; } // file_name
		public DateTime create_date { get; set; } // create_date
		public int create_user { get; set; } // create_user
		public DateTime last_update { get; set; } // last_update
		public int last_user { get; set; } // last_user
		public int company_id { get; set; } // company_id

        [AutoMapper.IgnoreMap]
        public BTInfra.Data.State State { get; set; }

		public MyWalletProductCategoryAttachment() { }

		/// <summary>
		/// Neither is_deleted nor flag exists on this type, and the date columns are left at
		/// DateTime's default.
		/// </summary>
		public MyWalletProductCategoryAttachment(HttpPostedFile file, int category_id, int personID, int companyID, int attachment_id)
        {
            string FileName = file.FileName;
            // As for product attachments, only a backslash counts as a separator: for a\b\logo.png
            // LastIndexOf returns 3, plus one gives 4, so FileName becomes logo.png.
            int LocationBar = file.FileName.LastIndexOf("\\") + 1;

            if (LocationBar > 0)
                FileName = file.FileName.Substring(LocationBar, file.FileName.Length - LocationBar);

			id = attachment_id;
			product_category_id = category_id;
			// The extension comes from the last dot-separated part of the full name, so logo.png
			// gives png and a name without a dot yields the whole name.
			file_extension = file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
			this.file_name = FileName;
			this.create_user = personID;
			this.last_user = personID;
			this.company_id = companyID;


            // Disposing the reader also closes the upload stream, so anything else that needs the
            // stream must read it before this constructor runs.
            using (BinaryReader reader = new BinaryReader(file.InputStream))
            {
                this.file_data = reader.ReadBytes(file.ContentLength);
            }
        }

    }


	/// <summary>
	/// Carries the outcome fields for a category image; it has no key and no State, and nothing
	/// here ties it to persistence.
	/// </summary>
	public class MyWalletProductCategoryAttachmentImage
	{

		public int AttachmentId { get; set; } // AttachmentId
		public string Image { get; set; } // Image
		public string Message { get; set; } // Message
		public bool Success { get; set; } // Success

		public MyWalletProductCategoryAttachmentImage() { }

	}
}
