/*
 * Holds the outcome of an Excel batch import: counts of inserted and updated rows, a batch id and
 * messages.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class PYABatchExcelImportResult
    {

        public string response = "";
        public int inserted_rows = 0;
        public int updated_rows = 0;
        public string message = "";
        /// <summary>
        /// This starts as an empty list, not null, so callers can add per-row messages without a
        /// null check.
        /// </summary>
        public List<string> row_messages = new List<string>();
        public int batch_id = 0;

        public PYABatchExcelImportResult()
        {
            response = "";
            inserted_rows = 0;
            updated_rows = 0;
            message = "";
            row_messages = new List<string>();
            batch_id = 0;
        }
    }
}
