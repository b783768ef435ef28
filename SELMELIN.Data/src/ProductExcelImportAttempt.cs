/*
 * Records one product spreadsheet import run: the person and company ids, urlcode strings for the
 * source file and the error log, whether the run completed, counts of rows that already existed,
 * were duplicates, lacked fields or were imported, and a detected row number.
 */
using System;

namespace SELMELIN.Data
{
    public class ProductExcelImportAttempt
    {
        public int attempt_id { get; set; }
        public int person_id { get; set; }
        public int company_id { get; set; }
        public string source_file_urlcode { get; set; }
        public string error_log_urlcode { get; set; }

        public Boolean completed { get; set; }
        public int existing_count { get; set; }
        public int duplicates_count { get; set; }
        public int missing_fields_count { get; set; }
        public int imported_count { get; set; }
        public int detectedRowNumber { get; set; }
    }
}
