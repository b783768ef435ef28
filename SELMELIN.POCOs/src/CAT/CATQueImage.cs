/*
 * Holds one question image attachment's ids, file name and raw bytes, plus a message and success
 * flag that report an outcome.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.CAT
{
	public class CATQueImage
	{	public int attachment_id { get; set; }
		public int cat_id { get; set; }
		public string image { get; set; }
		public string file_name { get; set; }
		public byte[] file_data { get; set; }
		public string message { get; set; }
		public bool success { get; set; }
	}
}
