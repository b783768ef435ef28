/*
 * Writes and reads loyalty point transactions and invoice attributions with hand-built SQL.
 * InsertLoyaltyResolutionForm records an attribution as a header row plus linked document and
 * product rows. GetUncommittedAttributions later picks the unresolved ones that are due, and
 * CommitAttribution turns each into a loyalty_transaction row and marks its batch resolved. Both
 * multi-statement methods open the shared connection, run inside one transaction, and on failure
 * log, roll back and return false instead of throwing. Points are always written with three
 * decimals in invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.Loyalty;
using BTInfra.Data.Dapper;
using System.Data;
using System.Globalization;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data.Repositories.Classes
{
	public class LoyaltyTransactionRepository : BTInfra.Data.Dapper.DapperRepository<LoyaltyTransaction>
	{
		public LoyaltyTransactionRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn){}

		public override string selectSql
		{
			get
			{
				// Pages over the view with row_number() ordered by the same {orderby} clause. The
				// bounds are inclusive, so page_start 11 and page_end 20 return ten rows.
				return @"
				SELECT transaction_id, loyalty_id, person_id, amount, issued_by, issued_by_description, issued_on, authorized_by, authorized_on, company_id, point_attribution_batch_id, transaction_type
						  FROM (
							SELECT row_number() over ({orderby}) bt_rownum, * FROM loyalty_transaction_view {where}
						) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby}";
			}
		}

		public override string insertSql
		{
			get
			{
				return @"INSERT INTO loyalty_transaction( loyalty_id, person_id, amount, issued_by, issued_on, authorized_by, authorized_on, company_id, point_attribution_batch_id, transaction_type)
						VALUES ( :loyalty_id, :person_id, :amount, :issued_by, :issued_on, :authorized_by, :authorized_on, :company_id, :point_attribution_batch_id, :transaction_type)
						RETURNING transaction_id, loyalty_id, person_id, amount, issued_by, issued_on, authorized_by, authorized_on, company_id, point_attribution_batch_id, transaction_type;";
			}
		}

		public override string updateSql
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public override string deleteSql
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public override string countSql
		{
			get
			{
				// Counts over the same view and {where} as selectSql, so the total matches the
				// unpaged result.
				return @"SELECT count(transaction_id) from loyalty_transaction_view {where}";
			}
		}

		private static string EscapeLiteral(object value)
		{
			// Formats any value in invariant culture, treats null as empty text, and doubles
			// single quotes so the result can sit inside a quoted SQL literal.
			return (Convert.ToString(value, CultureInfo.InvariantCulture) ?? "").Replace("'", "''");
		}

		public bool InsertLoyaltyResolutionForm(LoyaltyPointsAttribution data, int personID, int companyID)
		{
			// The transaction is begun on context.conn, so the connection must be open first.
			this.EnsureOpenConnection();

			using (IDbTransaction tr = this.context.conn.BeginTransaction())
			{
				try
				{
					// Points use the "0.000" format, so 12.5 becomes 12.500 with a dot separator
					// whatever the current culture.
					string query = string.Format(@"INSERT INTO loyalty_invoice_attribution( loyalty_id, tin, invoice_serial, points, create_user, company_id, batch_id, attribution_status)
										VALUES ('{0}', '{1}', '{2}', {3}, {4}, {5}, '{6}', {7})
										RETURNING attribution_id, loyalty_id, tin, invoice_serial, points, create_user, create_date, last_user, last_update, company_id, batch_id, attribution_status;", 
										data.loyalty_id.Replace("'", "''"), data.TIN.Replace("'", "''"), data.invoiceSerial.Replace("'", "''"), data.points.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture), personID, companyID, EscapeLiteral(data.batch_id),200);

					//Insert header which is the starter of a batch.
					LoyaltyPointsAttribution insertedRecord = QueryContext<LoyaltyPointsAttribution>(query).First();

					//Insert uploaded documents IDs
					foreach (int docID in data.includedDocuments)
					{
						// Child rows take attribution_id, loyalty_id and batch_id from the
						// returned header, which links them to it. Listing a document here removes
						// it from the pending lists in LoyaltyDocumentRepository. An empty
						// includedDocuments list inserts no rows.
						query = string.Format(@"INSERT INTO loyalty_invoice_attribution_documents( attribution_id, loyalty_id, batch_id, uploaded_document_id, create_user, company_id)
											VALUES ({0}, '{1}', '{2}', {3}, {4}, {5} )
											RETURNING id, attribution_id, loyalty_id, batch_id, uploaded_document_id, create_user, create_date, last_user, last_update, company_id;", 
											insertedRecord.attribution_id, insertedRecord.loyalty_id.Replace("'", "''"), EscapeLiteral(insertedRecord.batch_id), 
											docID, 
											personID, companyID);

						this.ExecuteQuery(query);
					}

					//Insert Items/Products
					foreach (ResolutionFormInvoiceItem item in data.invoiceItems)
					{
						// Inserts one row per invoice item, with itemAmount stored as
						// product_count.
						query = string.Format(@"INSERT INTO loyalty_invoice_attribution_product( attribution_id, loyalty_id, batch_id, product_id, product_count, create_user, company_id)
											VALUES ({0}, '{1}', '{2}', {3}, {4}, {5}, {6})
											RETURNING id, attribution_id, loyalty_id, batch_id, product_id, product_count, create_user, create_date, last_user, last_update, company_id;", 
											insertedRecord.attribution_id, insertedRecord.loyalty_id.Replace("'", "''"), EscapeLiteral(insertedRecord.batch_id),
											item.itemID,
											item.itemAmount, 
											personID, companyID);

						this.ExecuteQuery(query);
					}


					tr.Commit();
					return true;
				}
				catch (Exception ex)
				{
					// Any failure ends here, including First() finding no returned header or a
					// null list. The exception is logged by its message only.
					ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repositories:LoyaltyTransactionRepository:InsertLoyaltyResolutionForm", "");
					tr.Rollback();
					return false;
				}
			}
		}

		public List<LoyaltyAttributionHistory> GetCompanyLoyaltyAttributionHistory(int companyID)
		{
			string query = string.Format(@"SELECT *
										FROM loyalty_attributions_history
										WHERE company_id = {0};", companyID);

			return QueryContext<LoyaltyAttributionHistory>(query).ToList();
		}

		public decimal GetAttributedPointsByAttributionBatchID(string batchID, int companyID)
		{
			string query = string.Format(@"SELECT points
											FROM loyalty_invoice_attribution
											WHERE batch_id = '{0}' AND company_id = {1};", (batchID ?? "").Replace("'", "''"), companyID);

			// First() throws InvalidOperationException when the batch has no row for the company.
			// When there are several rows, the one returned is whichever the database yields
			// first.
			return QueryContext<decimal>(query).First();
		}

		/// <summary>
		/// Only use for AdHoc 
		/// </summary>
		public bool RegisterAdhocTransaction(LoyaltyTransactionType type, string targetLoyaltyID, int targetPersonID, decimal points, string actionReason, int requestingPersonID, int companyID)
		{
			// The enum is stored as its integer value, and only the seven listed columns are
			// supplied.
			string query = string.Format(@"INSERT INTO loyalty_transaction( loyalty_id, person_id, amount, issued_by, company_id, transaction_type, reason)
										VALUES ('{0}',{1},{2},{3},{4},{5},'{6}');", 
										targetLoyaltyID.Replace("'", "''"), targetPersonID, points.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture),  requestingPersonID, companyID, (int)type, actionReason.Replace("'", "''"));

			return this.ExecuteQuery(query) > 0;
		}

		public List<LoyaltyPointsAttribution> GetUncommittedAttributions(int companyID = 0)
		{
			// Picks attributions that are not yet resolved and whose proccess_on date is today in
			// UTC or earlier.
			string query = @"SELECT * FROM loyalty_invoice_attribution
							WHERE attribution_resolved = false AND proccess_on <= utcnow()::date [CompanyFilter];";

			// A companyID above zero restricts the result to that company; zero or less removes
			// the token, so all companies are returned.
			if(companyID > 0){
				query = query.Replace("[CompanyFilter]", string.Format(" AND company_id={0}", companyID));
			}else{
				query = query.Replace("[CompanyFilter]", "");
			}

			return QueryContext<LoyaltyPointsAttribution>(query).ToList();
		}

		public bool CommitAttribution(LoyaltyPointsAttribution data, int targetPersonID)
		{
			this.EnsureOpenConnection();

			using (IDbTransaction tr = this.context.conn.BeginTransaction())
			{
				try{
					// issued_on comes from the attribution's create_date in the sortable "s"
					// pattern (yyyy-MM-ddTHH:mm:ss). The batch id is stored as
					// point_attribution_batch_id.
					string query = string.Format(@"INSERT INTO loyalty_transaction( loyalty_id, person_id, amount, issued_by, issued_on, company_id, point_attribution_batch_id, transaction_type)
												VALUES ('{0}',{1},{2},{3},'{4}',{5},'{6}',{7});", 
										data.loyalty_id.Replace("'", "''"), targetPersonID, data.points.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture), data.create_user, data.create_date.ToString("s"), data.company_id, EscapeLiteral(data.batch_id), 1);

					this.ExecuteQuery(query);

					// Marking every row of the batch resolved stops GetUncommittedAttributions
					// from returning it again. This runs after the insert and before Commit.
					query = string.Format(@"UPDATE loyalty_invoice_attribution
											SET attribution_resolved=true
											WHERE batch_id='{0}' AND company_id={1};", EscapeLiteral(data.batch_id), data.company_id);

					this.ExecuteQuery(query);

					tr.Commit();
					return true;
				}
				catch(Exception ex)
				{
					ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repositories:LoyaltyTransactionRepository:CommitAttribution", "");
					tr.Rollback();
					return false;
				}
			}
		}
	}
}
