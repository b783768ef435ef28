using System;

namespace SELMELIN.Data
{
    public class ExcelImportResult
    {
        /// <summary>
        /// An error message, or the result of the post import procedure
        /// </summary>
        public String resultMessage;
        public Boolean succeeded;
        public int rowsImported;

        /// <summary>
        /// rowsDone defaults to 0, so a result built from only a message and flag reports no rows.
        /// </summary>
        public ExcelImportResult(string resMsg, bool success, int rowsDone=0)
        {
            rowsImported = rowsDone;
            resultMessage = resMsg;
            succeeded = success;
        }
    }


}
