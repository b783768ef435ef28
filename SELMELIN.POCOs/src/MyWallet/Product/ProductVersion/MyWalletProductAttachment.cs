/*
 * Represents a file stored against a product and builds one straight from an uploaded HTTP file.
 * The constructor takes the bare file name, the extension and the raw bytes, and stamps the
 * uploading person and company on the row.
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
	public class MyWalletProductAttachment : IObjectWithState
    {

        [Key]
        public int id { get; set; } // Id (Primary key)
		public int product_id { get; set; } // product_id
		public string file_extension { get; set; } // file_extension
		public byte[] file_data { get; set; } // file_data
		public string file_name { get; set; } // file_name
		public DateTime create_date { get; set; } // create_date
		public int create_user { get; set; } // create_user
		public DateTime last_update { get; set; } // last_update
		public int last_user { get; set; } // last_user
		public int company_id { get; set; } // company_id
		public bool is_deleted { get; set; } // is_deleted
        public int flag { get; set; }
        public string image { get; set; }

        [AutoMapper.IgnoreMap]
        public BTInfra.Data.State State { get; set; }


		public MyWalletProductAttachment() { }

		/// <summary>
		/// attachment_id becomes the key exactly as given; create_date and last_update are not set
		/// and keep DateTime's default.
		/// </summary>
		public MyWalletProductAttachment(HttpPostedFile file, int product_id, int personID, int companyID,int attachment_id,int flag)
        {
            string NomeArquivo = file.FileName;
            // Only a backslash counts as a path separator. For C:\docs\photo.jpg, LastIndexOf
            // returns 7, plus one gives 8, and the name becomes photo.jpg. With no backslash the
            // result is 0 and the name is kept whole.
            int LocalBarra = file.FileName.LastIndexOf("\\") + 1;

            if (LocalBarra > 0)
                NomeArquivo = file.FileName.Substring(LocalBarra, file.FileName.Length - LocalBarra);

			id = attachment_id;
			this.product_id = product_id;
			// The extension is the text after the last dot of the full FileName: photo.tar.gz
			// gives gz, and a name with no dot yields the whole FileName.
			this.file_extension = file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
			this.file_name = NomeArquivo;
			this.create_user = personID;
			this.last_user = personID;
			this.company_id = companyID;
			this.is_deleted = false;
            this.flag = flag;

            // Reads up to ContentLength bytes from the upload stream; disposing the BinaryReader
            // also closes that stream, so the upload cannot be read again after this constructor.
            using (BinaryReader reader = new BinaryReader(file.InputStream))
            {
                this.file_data = reader.ReadBytes(file.ContentLength);
            }
        }

    }

}
