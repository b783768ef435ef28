/*
 * Holds an e-receipt record with its change-tracking State, and a ReceiptDTO that flattens it into
 * rows for an Excel report. Attributes give each column's header and position. The DTO turns the
 * numeric status into text, and it leaves some report columns for the caller to fill after
 * construction.
 */
using System;
using BTInfra.Data;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
    public class Receipt : IObjectWithState
    {
        public int e_receipt_id { get; set; }
        public string e_receipt_doc_num { get; set; }
        public string e_receipt_email { get; set; }
        public string e_receipt_pdf_location { get; set; }
        public int e_receipt_status { get; set; }
        public string e_receipt_customer_code { get; set; }
        public DateTime? e_receipt_date_sent { get; set; }
        public DateTime? audit_date { get; set; }

        /// <summary>
        /// Not copied into ReceiptDTO.
        /// </summary>
        public string e_receipt_doc_num_original_greek { get; set; }

        public bool is_deleted { get; set; }

        public State State { get; set; }
    }


    public class ReceiptDTO : IObjectWithState
    {
        public ReceiptDTO()
        {
        }

        /// <summary>
        /// Copies six fields. actual_send_date, status_reason, requested_sent_date and State keep
        /// their defaults, so e_receipt_date_sent does not reach the report unless the caller sets
        /// it.
        /// </summary>
        public ReceiptDTO(Receipt receipt)
        {
            e_receipt_id = receipt.e_receipt_id;
            doc_number = receipt.e_receipt_doc_num;
            customer_code = receipt.e_receipt_customer_code;
            source_file_name = receipt.e_receipt_pdf_location;
            status = receipt.e_receipt_status;
            target_email = receipt.e_receipt_email;
        }

        [ExcelReportColumn(columnName = "e-Receipt ID", position = 0)]
        public int e_receipt_id { get; set; }

        [ExcelReportColumn(columnName = "Document Number", position = 1)]
        public string doc_number { get; set; }

        [ExcelReportColumn(columnName = "Target Email", position = 2)]
        public string target_email { get; set; }

        [ExcelReportColumn(columnName = "Source File Name", position = 3)]
        public string source_file_name { get; set; }

        /// <summary>
        /// The raw code behind the Status column; see status_description for the values it can
        /// take.
        /// </summary>
        public int status { get; set; }

        [ExcelReportColumn(columnName = "Status", position = 4)]
        public string status_description
        {
            get
            {
                switch(status)
                {
                    case 0: return "PENDING";
                    case 1: return "SENT";
                    case 2: return "FAILED";
                    default: return "NO STATUS";
                }
            }
        }

        [ExcelReportColumn(columnName = "Customer Code", position = 5)]
        public string customer_code { get; set; }

        [ExcelReportColumn(columnName = "Actual Sent Date", position = 6)]
        public DateTime? actual_send_date { get; set; }

        [ExcelReportColumn(columnName = "Status Reason", position = 7)]
        public string status_reason { get; set; }

        /// <summary>
        /// Kept on the DTO but excluded from the Excel output, like State below.
        /// </summary>
        [ExcelReportIgnore]
        public DateTime? requested_sent_date {get; set; }

        [ExcelReportIgnore]
        public State State { get; set;}
    }
}
