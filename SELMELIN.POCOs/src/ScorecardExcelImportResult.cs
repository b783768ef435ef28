/*
 * Reports a scorecard Excel import back to its caller: response and summary text, inserted and
 * updated row counts, per-row messages and the batch id. The constructor resets each field to the
 * same empty or zero default as its initializer.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
  public class ScorecardExcelImportResult
  {
    public string response = "";
    public int inserted_rows = 0;
    public int updated_rows = 0;
    public string message = "";
    public List<string> row_messages = new List<string>();
    public Guid batch_guid = Guid.Empty;

    public ScorecardExcelImportResult()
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
