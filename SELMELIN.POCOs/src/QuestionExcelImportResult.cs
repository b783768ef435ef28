using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
	/// <summary>
	/// Result of a question spreadsheet import: counts, a global message and per-row messages.
	/// </summary>
	public class QuestionExcelImportResult
	{
		public string response = "";
		public int inserted_rows;
		public int updated_rows;

		/// <summary>
		/// New field, that can be used to print only global errors
		/// </summary>
		public string message = "";

		/// <summary>
		/// New Feature List to get the details of any line
		/// </summary>
		public List<string> row_messages = new List<string>();

		/// <summary>
		/// New Batch GUID per insert operation
		/// </summary>
		public Guid batch_guid = Guid.Empty;

		/// <summary>
		/// Sets the same defaults as the field initializers, so either one alone would be enough.
		/// </summary>
		public QuestionExcelImportResult()
		{
			this.response = "";
			this.inserted_rows = 0;
			this.updated_rows = 0;
			this.message = "";
			this.row_messages = new List<string>();
			this.batch_guid = Guid.Empty;

		}

	}
}
