/*
 * Reads e-receipts through a DapperRepository over ereceipt_view and runs hand-built PostgreSQL
 * for the few writes. Those writes change a receipt's target email, queue a resend by copying a
 * receipt row, and read or save email templates per company. The generic insert, update and delete
 * SQL throws NotSupportedException, so writes go only through the named methods. String values are
 * placed in SQL literals after their single quotes are doubled, and numeric ids are formatted
 * straight into the text.
 */
using BTInfra.Data.Dapper;
using Npgsql;
using SELMELIN.POCOs;
using System;
using System.Linq;

namespace SELMELIN.Data
{
    public class EreceiptsRepo : DapperRepository<ReceiptDTO>
    {
        public EreceiptsRepo(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public EreceiptsRepo(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            // The brace tokens are placeholders in the SQL text; countSql keeps only {where}, so a
            // count covers all filtered rows rather than one page.
            get { return @" SELECT * FROM ereceipt_view {where} {orderby} {page_offset} {page_limit} "; }
        }

        public override string countSql
        {
            get { return " SELECT count(e_receipt_id) FROM ereceipt_view {where} "; }
        }

        public override string insertSql
        {
            get { throw new NotSupportedException(); }
        }

        public override string updateSql
        {
            get { throw new NotSupportedException(); }
        }

        public override string deleteSql
        {
            get { throw new NotSupportedException(); }
        }

        public ReceiptDTO UpdateReceiptTargetEmail(ReceiptDTO data)
        {
            // A null target_email is rejected before any SQL is built, since the Replace below
            // would otherwise fail on it.
            if (data == null || data.target_email == null)
                throw new ArgumentNullException();

            // Doubling single quotes keeps the value inside the literal, e.g. ab'c is written as
            // 'ab''c'.
            var navigateEmail = data.target_email.Replace("'", "''");
            var receiptId = data.e_receipt_id;

            var queryString = String.Format(@"UPDATE e_receipt
											SET e_receipt_email = '{0}'
											WHERE e_receipt_id = {1} RETURNING e_receipt_id, e_receipt_email, e_receipt_doc_num, e_receipt_pdf_location, e_receipt_status, e_receipt_customer_code, e_receipt_date_sent ", navigateEmail, receiptId);

            // RETURNING gives back the updated row, which is mapped as Receipt and wrapped in a
            // ReceiptDTO; if no row has that id, FirstOrDefault passes null to the constructor.
            return new ReceiptDTO(base.QueryContext<Receipt>(queryString).FirstOrDefault());

        }

        public ReceiptEmail GetReceiptEmailTemplateByID(int id, int compandID)
        {
            // Both template id and company id must match, so another company's template is not
            // returned, and no match gives null.
            var queryString = String.Format("select template_id,type_id,type_code,description,content,subject,placeholder_subject_docnum,placeholder_content_docnum,placeholder_content_store from e_receipt_email_templates where template_id = {0} AND company_id={1}", id, compandID);
            return base.QueryContext<ReceiptEmail>(queryString).FirstOrDefault();
        }

        public Boolean sendReceipt(ReceiptDTO data, int personID, int companyID)
        {
            // Only a non-zero receipt id is required; personID and companyID are not used in the
            // query.
            if (data == null || data.e_receipt_id == 0)
                throw new ArgumentNullException();

            // In one statement, the CTE copies the chosen receipt into a new e_receipt row with
            // status 0 and then records the new id in e_receipt_sent; the source row is left
            // unchanged.
            var queryString = String.Format(
                      @"WITH inserted as
											(
												INSERT INTO e_receipt( e_receipt_doc_num, e_receipt_email, e_receipt_pdf_location, e_receipt_status, e_receipt_customer_code, e_receipt_doc_num_original_greek, e_receipt_type)
												SELECT e_receipt_doc_num, e_receipt_email, e_receipt_pdf_location, 0, e_receipt_customer_code, e_receipt_doc_num_original_greek, e_receipt_type
												FROM e_receipt
												WHERE e_receipt_id={0}
												RETURNING e_receipt_id
											)
											INSERT INTO e_receipt_sent (e_receipt_id)
											SELECT * FROM inserted
											RETURNING e_receipt_sent_id
											", data.e_receipt_id);

            // True when a sent id came back; if the source id matched no row, nothing is inserted,
            // FirstOrDefault gives 0, and the result is false.
            return base.QueryContext<Int32>(queryString).FirstOrDefault() != 0;

        }

        public ReceiptEmail AddUpdateReceiptEmail(ReceiptEmail data)
        {
            String queryString = string.Empty;

            // A positive template_id updates that template by id alone, stamping last_update and
            // last_user; 0 or less inserts a new template for data.company_id with both timestamps
            // set to now().
            if (data.template_id > 0)
            {
                queryString = String.Format(@"UPDATE e_receipt_email_templates
											SET subject = '{0}',content = '{1}', placeholder_subject_docnum = {2}, placeholder_content_docnum = {3}, placeholder_content_store = {4}, last_update = now(), last_user = {5}
											WHERE template_id = {6} RETURNING *;", Escape(data.subject), Escape(data.content), data.placeholder_subject_docnum, data.placeholder_content_docnum, data.placeholder_content_store, data.last_user, data.template_id);

            }
            else
            {
                queryString = String.Format(@"INSERT INTO e_receipt_email_templates(create_date,last_update,create_user,last_user,type_id,type_code,description,content,subject,company_id,placeholder_subject_docnum,placeholder_content_docnum,placeholder_content_store)
						VALUES ( now(), now(), {0}, {1}, {2}, '{3}', '{4}', '{5}', '{6}', {7}, {8}, {9}, {10})
                        RETURNING *;", data.create_user, data.last_user, data.type_id, Escape(data.type_code), Escape(data.description), Escape(data.content), Escape(data.subject), data.company_id, data.placeholder_subject_docnum, data.placeholder_content_docnum, data.placeholder_content_store);
            }

            // RETURNING * lets the saved row, including a newly assigned template_id, be read
            // back; the insert branch always returns a row.
            return base.QueryContext<ReceiptEmail>(queryString).FirstOrDefault();
        }

        private static string Escape(string value)
        {
            // Null becomes an empty string, so a missing subject or content is stored as ''
            // instead of throwing.
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
