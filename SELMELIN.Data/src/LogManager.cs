/*
 * Writes log records to the database: each method opens a Binarytree SQLExecute on the connection
 * info from ConnectionHelpers, passes the given record to UpSert and returns its result, or logs
 * the exception through ErrorHandler and returns null.
 */
using System;

using Dapper;


using SELMELIN.Data.Data_Helpers;

using Binarytree.Data.Extenders;

using SELMELIN.POCOs.Log;

namespace SELMELIN.Data
{
    public class LogManager
    {
        #region [Log Daemon Service Message]
        public POCOs.Log.LogDaemonServiceMessage LogDaemonServiceMessage(POCOs.Log.LogDaemonServiceMessage log)
        {
            try
            {
                using (Binarytree.Data.SQLExecute rexec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return rexec.UpSert<POCOs.Log.LogDaemonServiceMessage>(log);
                }
            }
            catch (Exception eX)
            {
                // Failures are not rethrown; the caller sees only a null result, and the message
                // is logged under a fixed tag with an empty detail string.
                ErrorHandler.ErrorLog(eX.Message, "Data:LogManager:LogDaemonServiceLog", "");
                return null;
            }
        }
        #endregion

        #region [LogData Transfer Execution]
        public POCOs.Log.LogDataTransferExecution LogDataTransferExecution(POCOs.Log.LogDataTransferExecution log)
        {
            try
            {
                using (Binarytree.Data.SQLExecute rexec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Same pattern for transfer-execution records; the using block disposes the
                    // connection on the return as well.
                    return rexec.UpSert<POCOs.Log.LogDataTransferExecution>(log);
                }
            }
            catch (Exception eX)
            {
                ErrorHandler.ErrorLog(eX.Message, "Data:LogManager:LogDataTransferExecution", "");
                return null;
            }
        }
        #endregion

    }
}
