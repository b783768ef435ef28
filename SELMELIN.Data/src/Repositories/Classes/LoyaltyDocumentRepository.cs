/*
 * Reads and records uploaded loyalty documents through SQL against loyalty_uploaded_document. A
 * document counts as pending while its table_id is in neither the attribution-documents table nor
 * the discarded-documents table for the same company. The pending queries share this rule.
 * DiscardLoyaltyDocument adds a row to the discarded table, which takes that document out of every
 * later pending result. Text arguments are placed into the SQL with their single quotes doubled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Loyalty;

namespace SELMELIN.Data.Repositories.Classes
{
	public class LoyaltyDocumentRepository : DapperRepository<UploadedDocument>
	{
		public LoyaltyDocumentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn){}

		public override string selectSql
		{
			get
			{
				// Leaves the {where} and {orderby} tokens in the text instead of building those
				// clauses here.
				return @"SELECT table_id, loyalty_id, person_id, document_name, document_data, create_date,last_update,company_id
						FROM loyalty_uploaded_document {where} {orderby}";
			}
		}

		public override string insertSql
		{
			get
			{
				// utcnow() fills both timestamps on the server, and RETURNING hands back the
				// stored row, including its generated table_id.
				return @"INSERT INTO loyalty_uploaded_document( loyalty_id, person_id, document_name, document_data,create_date,last_update,company_id)
						VALUES ( :loyalty_id, :person_id, :document_name, :document_data, utcnow(), utcnow(), :company_id)
						RETURNING table_id,loyalty_id, person_id, document_name, document_data,create_date,last_update,company_id;";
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
				throw new NotImplementedException();
			}
		}

		public List<PendingRequestsInfo> GetPendingDocumentRequestsInfo(int companyID)
		{
			// Groups pending documents by loyalty_id, and the ::int cast makes the count an
			// integer column. For example, three pending uploads for one loyalty_id give one row
			// with requestsCount 3. Loyalty ids with no pending document do not appear.
			string query = string.Format(@"SELECT loyalty_id,count(loyalty_id)::int as requestsCount
											FROM loyalty_uploaded_document
											WHERE company_id = {0}
												AND table_id NOT IN (SELECT uploaded_document_id FROM loyalty_invoice_attribution_documents WHERE company_id = {0})
												AND table_id NOT IN (SELECT uploaded_document_id FROM loyalty_invoice_attribution_discarded_document WHERE company_id = {0})
												GROUP BY  loyalty_id;", companyID);

			return QueryContext<PendingRequestsInfo>(query).ToList();
		}

		public List<int> GetPendingDocumentIDsByLoyaltyID(string loyaltyID, int companyID)
		{
			// Doubling single quotes keeps the id inside one literal, so O'Neil is written as
			// 'O''Neil'.
			string query = string.Format(@"SELECT table_id
											FROM loyalty_uploaded_document
											WHERE loyalty_id='{0}' AND company_id = {1}
												AND table_id NOT IN (SELECT uploaded_document_id FROM loyalty_invoice_attribution_documents WHERE company_id = {1})
												AND table_id NOT IN (SELECT uploaded_document_id FROM loyalty_invoice_attribution_discarded_document WHERE company_id = {1});"
												, loyaltyID.Replace("'", "''"), companyID);
			return QueryContext<int>(query).ToList();
		}

		public byte[] GetPendingDocumentImage(int documentID, int companyID)
		{
			string query = string.Format(@"SELECT document_data
											FROM loyalty_uploaded_document
											WHERE table_id= {0} AND company_id = {1}", documentID, companyID);

			// FirstOrDefault yields null when no document matches both the id and the company.
			return QueryContext<byte[]>(query).FirstOrDefault();
		}

		public bool DiscardLoyaltyDocument(int documentID, string loyalty_id, int personID, int companyID, Guid batchID)
		{
			string query = string.Format(@"INSERT INTO loyalty_invoice_attribution_discarded_document( loyalty_id, batch_id, uploaded_document_id, create_user, company_id)
										VALUES ('{0}','{1}',{2},{3},{4});", loyalty_id.Replace("'", "''"), batchID, documentID, personID, companyID);
			// Returns true when at least one row was inserted.
			return ExecuteQuery(query) > 0;
		}

		public List<int> GetDocumentIDsFromAttributionBatchID(string batchID, int companyID)
		{
			// A null batchID is turned into empty text before Replace, so it does not throw.
			string query = string.Format(@"SELECT uploaded_document_id
											FROM loyalty_invoice_attribution_documents
											WHERE batch_id = '{0}' AND company_id = {1};
											", (batchID ?? "").Replace("'", "''"), companyID);

			return QueryContext<int>(query).ToList();
		}
	}
}
