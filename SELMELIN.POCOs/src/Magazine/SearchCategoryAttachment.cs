/*
 * Holds an uploaded file for a search category together with an image-result view model. The
 * attachment constructor takes an HttpPostedFile and derives file_name and file_extension from the
 * posted name. It then reads the whole stream into file_data. The caller supplies id, owner and
 * company. create_date and last_update are not set there, so they keep DateTime's default.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Web;

namespace SELMELIN.POCOs.Magazine
{
	public class SearchCategoryAttachment : IObjectWithState
	{
		[Key]
		public int id { get; set; }
		public int search_category_id { get; set; }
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

		public SearchCategoryAttachment()
		{
		}

		/// <summary>
		/// The id comes from attachment_id, and personID fills both create_user and last_user. The
		/// using block disposes the BinaryReader, which also closes file.InputStream, so the posted
		/// stream cannot be read again afterwards.
		/// </summary>
		public SearchCategoryAttachment(HttpPostedFile file, int search_category_id, int personID, int companyID, int attachment_id)
		{
			string fileName = file.FileName;
			// LastIndexOf returns -1 when there is no backslash, which gives 0 after the +1. The
			// name is then kept whole; for "C:\\img\\a.png" it gives 6 and file_name becomes
			// "a.png".
			int lastIndexOfSlash = file.FileName.LastIndexOf("\\") + 1;
			if (lastIndexOfSlash > 0)
			{
				fileName = file.FileName.Substring(lastIndexOfSlash, (file.FileName.Length - lastIndexOfSlash));
			}
			this.id = attachment_id;
			this.search_category_id = search_category_id;
			// Takes the text after the last dot of the full posted name: "a.photo.png" gives
			// "png". A name with no dot yields the whole name, because Split then returns one
			// element.
			this.file_extension = file.FileName.Split('.')[(file.FileName.Split('.').Length - 1)];
			this.file_name = fileName;
			this.create_user = personID;
			this.last_user = personID;
			this.company_id = companyID;
			// ReadBytes reads up to ContentLength bytes from the current position and returns
			// fewer if the stream ends earlier.
			using (BinaryReader br = new BinaryReader(file.InputStream))
			{
				this.file_data = br.ReadBytes(file.ContentLength);
			}
		}
	}

    public class SearchCategoryImage
    {
		public int AttachmentId { get; set; }
		
		public string Image { get; set; }

		public string Message { get; set; }

		public bool Success { get; set; }

        public SearchCategoryImage()
        {
        }
    }
}
