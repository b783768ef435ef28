/*
 * Outcome of an Excel import of transaction details: inserted and updated row counts, a response
 * and a message, per-row messages and a batch Guid. The field initializers and the constructor set
 * the same defaults: zeros, empty strings, an empty list and Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using SELMELIN.Utilities;

namespace SELMELIN.POCOs
{
    public class TransactionDetailExcelImportResult
    {
        public int inserted_rows;
        public int updated_rows;

        public string response               = "";
        public string message                = "";
        public List<string> row_messages     = new List<string>();
        public Guid batch_guid = Guid.Empty;

        public TransactionDetailExcelImportResult()
		{
            response = "";
            inserted_rows = 0;
            updated_rows = 0;
            message = "";
            row_messages = new List<string>();
            batch_guid = Guid.Empty;
        }
    }
}
