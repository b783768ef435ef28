/*
 * Turns an uploaded HttpPostedFile into an attachment row for a product, reading the whole upload
 * into memory. It also defines the small result shape returned for a product image.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product {

	public class MyWalletProductAttachment : IObjectWithState
	{
		[Key]
		public int id { get; set; }
		public int product_id { get; set; }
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
		public string image { get; set; }
		
		[IgnoreMap]
		public State State { get; set; }

		public MyWalletProductAttachment() { }

		/// <summary>
		/// Fills the row from the upload and the given ids. create_date and last_update are not set
		/// here and stay at DateTime's default, and image stays null.
		/// </summary>
		public MyWalletProductAttachment(System.Web.HttpPostedFile file, int product_id, int personID, int companyID, int attachment_id, int flag)
		{
			string uploadedFileName = file.FileName;
			// LastIndexOf returns -1 when there is no backslash, so adding 1 gives 0 and the test
			// below keeps the full name. For "C:\docs\a.png" the index is 7, which gives 8 and the
			// name "a.png".
			int lastSeparatorIndex = file.FileName.LastIndexOf("\\") + 1;

			if (lastSeparatorIndex > 0)
			{
				uploadedFileName = file.FileName.Substring(lastSeparatorIndex, file.FileName.Length - lastSeparatorIndex);
			}

			this.id = attachment_id;
			this.product_id = product_id;
			// The extension is the text after the last dot of the full posted name: "a.tar.gz"
			// gives "gz", and a name with no dot gives the whole name.
			this.file_extension = file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
			this.file_name = uploadedFileName;
			this.create_user = personID;
			this.last_user = personID;
			this.company_id = companyID;
			this.is_deleted = false;
			this.flag = flag;

			// Disposing the BinaryReader also closes file.InputStream, so the upload cannot be
			// read again afterwards. ReadBytes returns fewer bytes than ContentLength if the
			// stream ends early.
			using (var binaryReader = new System.IO.BinaryReader(file.InputStream))
			{
				this.file_data = binaryReader.ReadBytes(file.ContentLength);
			}
		}
	}

	/// <summary>
	/// Result of an image operation: the attachment id, the image and the file name, plus a success
	/// flag and a message.
	/// </summary>
	public class MyWalletProductImage
	{
		public int attachment_id { get; set; }
		public string image { get; set; }
		public string file_name { get; set; }
		public string message { get; set; }
		public bool success { get; set; }

		public MyWalletProductImage() { }
	}
}
