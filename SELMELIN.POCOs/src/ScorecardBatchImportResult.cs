/*
 * Holds the outcome of a scorecard batch import: an execution status, a response message, the
 * batch id, an invalid-row count and the staged rows.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
  public class ScorecardBatchImportResult
  {
    public Enums.ScorecardBatchImportScenarioExecutionStatus status;
    public string response_msg = "";
    public Guid batch_guid = Guid.Empty;
    public int invalid_row_count = 0;
    public List<ScorecardImportedValuesPreImportStage> batch_rows = new List<ScorecardImportedValuesPreImportStage>();

    public ScorecardBatchImportResult()
    {
    }
  }
}
