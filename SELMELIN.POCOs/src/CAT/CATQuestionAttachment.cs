/*
 * Describes a question attachment stored per company, with its file bytes and audit fields. The
 * upload constructor fills it from an HttpPostedFile, and IgnoreMap keeps State out of AutoMapper
 * mapping.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.CAT
{
	public class CATQuestionAttachment : IObjectWithState
	{
		[Key]
		public int id { get; set; }
		public int cat_id { get; set; }
		public string file_extension { get; set; }
		public byte[] file_data { get; set; }
		public string file_name { get; set; }
		public int flag { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		[IgnoreMap]
		public State State { get; set; }

		public CATQuestionAttachment()
		{
		}
		public CATQuestionAttachment(HttpPostedFile file, int cat_id, int personID, int companyID, int attachment_id, int flag)
		{
			var fileName = file.FileName;
			// LastIndexOf returns -1 when there is no backslash, so index is 0 and the name is
			// kept as sent; "C:\docs\a.b.pdf" gives index 8 and the name "a.b.pdf".
			var index = file.FileName.LastIndexOf("\\") + 1;
			if (index > 0)
			{
				fileName = file.FileName.Substring(index, file.FileName.Length - index);
			}
			id = attachment_id;
			this.cat_id = cat_id;
			// Takes the text after the last dot of the full upload name, so "a.b.pdf" gives "pdf";
			// a name with no dot yields the whole name.
			file_extension = file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
			file_name = fileName;
			create_user = personID;
			last_user = personID;
			company_id = companyID;
			this.flag = flag;
			// Reads exactly ContentLength bytes. create_date and last_update are not set here and
			// keep DateTime's default.
			using (System.IO.BinaryReader br = new System.IO.BinaryReader(file.InputStream))
			{
				file_data = br.ReadBytes(file.ContentLength);
			}
		}
	}
}
